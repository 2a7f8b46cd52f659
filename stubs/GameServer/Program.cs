// Stand-in for the game's web server: a small loopback web server that answers the requests src/JALVIBEXServerManager.cs
// makes, in the shapes src/ parses, and serves a plain folder of download files under /downloads/.
// usage: dotnet run --project stubs/GameServer -- [--port N] [--data DIR] [--downloads DIR]
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static class Program
	{
		const string Usage = "usage: dotnet run --project stubs/GameServer -- [--port N] [--data DIR] [--downloads DIR]";

		public static int Main(string[] args)
		{
			int port = 5080;
			string dataFolder = Path.Combine(Path.GetTempPath(), "game-server-data");
			string downloadsFolder = FindProjectFolder("downloads");
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				if (value == null)
				{
					Console.Error.WriteLine(Usage);
					return 2;
				}
				switch (args[i])
				{
					case "--port": port = int.Parse(value); break;
					case "--data": dataFolder = value; break;
					case "--downloads": downloadsFolder = value; break;
					default: Console.Error.WriteLine(Usage); return 2;
				}
				i++;
			}

			dataFolder = Path.GetFullPath(dataFolder);
			Store store = Store.Load(dataFolder);
			string imagesFolder = Path.Combine(dataFolder, "images");
			Directory.CreateDirectory(imagesFolder);
			Api api = new Api(store, imagesFolder);

			WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new string[0] });
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
			WebApplication app = builder.Build();

			// The game joins its API address (ending in '/') with paths that start with '/': "//api/..." is read as "/api/...".
			app.Use((ctx, next) =>
			{
				string path = ctx.Request.Path.Value;
				if (path != null && path.Contains("//"))
				{
					ctx.Request.Path = new PathString(Regex.Replace(path, "/{2,}", "/"));
				}
				return next(ctx);
			});
			// Requests come as POST with the real verb in X-Http-Method-Override.
			app.UseHttpMethodOverride();
			app.UseStatusCodePages(async ctx =>
			{
				int status = ctx.HttpContext.Response.StatusCode;
				await Web.Reply(ctx.HttpContext, new Result(status, Web.Errors(status == 404 ? "Not found." : "Request not allowed.")));
			});

			FileExtensionContentTypeProvider types = new FileExtensionContentTypeProvider();
			if (Directory.Exists(downloadsFolder))
			{
				app.UseStaticFiles(new StaticFileOptions
				{
					FileProvider = new PhysicalFileProvider(Path.GetFullPath(downloadsFolder)),
					RequestPath = "/downloads",
					ServeUnknownFileTypes = true,
					DefaultContentType = "application/octet-stream",
					ContentTypeProvider = types,
				});
			}
			app.UseStaticFiles(new StaticFileOptions
			{
				FileProvider = new PhysicalFileProvider(imagesFolder),
				RequestPath = "/images",
				ServeUnknownFileTypes = true,
			});
			app.UseRouting();
			api.Map(app);

			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/ (data: " + dataFolder + ", downloads: " + downloadsFolder + ")");
			app.Run();
			return 0;
		}

		// A folder beside GameServer.csproj (found upwards from the build output).
		static string FindProjectFolder(string a_Name)
		{
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "GameServer.csproj")))
				{
					return Path.Combine(dir.FullName, a_Name);
				}
			}
			return a_Name;
		}
	}
}
