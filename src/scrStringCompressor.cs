/*
 * Static helpers that turn a string into Base64 text of its gzip-compressed UTF-8 bytes, and back
 * again. The packed layout is a 4-byte length of the uncompressed bytes, in BitConverter's machine
 * byte order, followed by the gzip data. DecompressString reads that prefix to size its output
 * buffer.
 */
using UnityEngine;
using System.IO;
using System.IO.Compression;
using System.Text;
 


 public class scrStringCompressor : MonoBehaviour {


   public static string CompressString(string text) {
        byte[] buffer = Encoding.UTF8.GetBytes(text);
        MemoryStream ms = new MemoryStream();
        // leaveOpen is true so ms can still be read after the using block disposes the gzip
        // stream, which writes its final bytes on disposal.
        using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true)) {
            zip.Write(buffer, 0, buffer.Length);
        }

        ms.Position = 0;
        byte[] compressed = new byte[ms.Length];
        ms.Read(compressed, 0, compressed.Length);

        byte[] gzBuffer = new byte[compressed.Length + 4];
        System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
        // The prefix counts bytes, not characters, so a two-byte UTF-8 character adds 2.
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
        return System.Convert.ToBase64String(gzBuffer);
    }

    public static string DecompressString(string compressedText) {
        byte[] gzBuffer = System.Convert.FromBase64String(compressedText);
        using (MemoryStream ms = new MemoryStream()) {
            // The stored length sizes the buffer; reads repeat until it is filled or the
            // stream ends.
            int msgLength = System.BitConverter.ToInt32(gzBuffer, 0);
            ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

            byte[] buffer = new byte[msgLength];

            ms.Position = 0;
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress)) {
                int offset = 0;
                int read;
                while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0) {
                    offset += read;
                }
            }

            return Encoding.UTF8.GetString(buffer);
        }
    }


  }  	
