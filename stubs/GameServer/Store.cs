// Stand-in for the game's web server: the data it keeps (accounts, characters, friends, medals, invitations, reports),
// held in memory and written whole to one JSON file under the data folder after every change, so it survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;

namespace GameServer
{
	public class Store
	{
		public int NextUserId { get; set; } = 1;
		public int NextCharacterId { get; set; } = 1;
		public int NextFriendInvitationId { get; set; } = 1;
		public int NextMultiplayerInvitationId { get; set; } = 1;
		public List<User> Users { get; set; } = new List<User>();
		public List<Character> Characters { get; set; } = new List<Character>();
		public List<FriendInvitation> FriendInvitations { get; set; } = new List<FriendInvitation>();
		public List<MultiplayerInvitation> MultiplayerInvitations { get; set; } = new List<MultiplayerInvitation>();
		public double WaitTimeSecondsTotal { get; set; }
		public int WaitTimeCount { get; set; }
		public List<NewsletterSubscription> NewsletterSubscriptions { get; set; } = new List<NewsletterSubscription>();
		public List<AbuseReport> AbuseReports { get; set; } = new List<AbuseReport>();

		static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { WriteIndented = true };

		string m_Path;

		public static Store Load(string a_DataFolder)
		{
			Directory.CreateDirectory(a_DataFolder);
			string path = Path.Combine(a_DataFolder, "game-server.json");
			Store store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Options) : new Store();
			store.m_Path = path;
			return store;
		}

		public void Save()
		{
			string tmp = m_Path + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(this, s_Options));
			File.Move(tmp, m_Path, true);
		}

		public User UserById(int a_Id)
		{
			return Users.Find(u => u.Id == a_Id);
		}

		public User UserByName(string a_Username)
		{
			return Users.Find(u => string.Equals(u.Username, a_Username, StringComparison.OrdinalIgnoreCase));
		}

		public User UserByToken(string a_Token)
		{
			return string.IsNullOrEmpty(a_Token) ? null : Users.Find(u => u.Tokens.Contains(a_Token));
		}
	}

	public class User
	{
		public int Id { get; set; }
		public string Username { get; set; }
		public string Email { get; set; }
		public string AccountType { get; set; } = "child";
		public string PasswordSalt { get; set; }
		public string PasswordHash { get; set; }
		public List<string> Tokens { get; set; } = new List<string>();
		public DateTime CreatedAt { get; set; }
		public DateTime? LastActionAt { get; set; }

		public int GoldBalance { get; set; }
		public int GoldTotal { get; set; }
		public int TokensBalance { get; set; }
		public int TokensTotal { get; set; }

		public string GameStatus { get; set; }
		public string GameSettings { get; set; }
		public string LastBonusAt { get; set; }
		public int ObstacleCourseHighScore { get; set; }
		public int QuestsCompletedTotal { get; set; }
		public int PlayTime { get; set; }
		public int EnemiesDefeated { get; set; }

		public int WebsiteStatusPriority { get; set; }
		public string WebsiteStatusDescription { get; set; }
		public DateTime? WebsiteStatusAt { get; set; }

		public string SaveGameData { get; set; }
		public DateTime? SaveGameUpdatedAt { get; set; }

		public List<int> FriendIds { get; set; } = new List<int>();
		public List<Block> Blocks { get; set; } = new List<Block>();
		public Dictionary<string, Medal> Medals { get; set; } = new Dictionary<string, Medal>();

		public void SetPassword(string a_Password)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(16);
			PasswordSalt = Convert.ToBase64String(salt);
			PasswordHash = Convert.ToBase64String(Hash(a_Password, salt));
		}

		public bool CheckPassword(string a_Password)
		{
			if (a_Password == null || PasswordSalt == null || PasswordHash == null)
			{
				return false;
			}
			byte[] hash = Hash(a_Password, Convert.FromBase64String(PasswordSalt));
			return CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(PasswordHash));
		}

		static byte[] Hash(string a_Password, byte[] a_Salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(a_Password, a_Salt, 100000, HashAlgorithmName.SHA256, 32);
		}

		public string NewToken()
		{
			string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
			Tokens.Add(token);
			return token;
		}
	}

	public class Block
	{
		public int UserId { get; set; }
		public DateTime At { get; set; }
	}

	public class Medal
	{
		public int? Progress { get; set; }
		public bool Completed { get; set; }
		public DateTime UpdatedAt { get; set; }
	}

	public class Character
	{
		public int Id { get; set; }
		public int UserId { get; set; }
		public bool Active { get; set; }
		public string Name { get; set; }
		public bool Primary { get; set; }
		public string PetName { get; set; }
		public string PetType { get; set; }
		public double BondLevel { get; set; }
		public double MaxBondLevel { get; set; }
		public int Level { get; set; }
		public int Fortitude { get; set; }
		public double WeaponDamage { get; set; }
		public double WeaponSpeed { get; set; }
		public double RangedDamage { get; set; }
		public double RangedSpeed { get; set; }
		public int CriticalHit { get; set; }
		public double Movement { get; set; }
		public double Armor { get; set; }
		public string SaveGame { get; set; }
		public string Appearance { get; set; }
		public string EquipmentSlots { get; set; }
		public string PetEquipmentSlots { get; set; }
		public string EquippedSkills { get; set; }
		public string UnlockedSkills { get; set; }
		public string Inventory { get; set; }
		public string UniqueEventData { get; set; }
		public string AvatarFile { get; set; }
		public string RoomFile { get; set; }
		public DateTime CreatedAt { get; set; }
		public DateTime UpdatedAt { get; set; }

		public Character Clone()
		{
			return (Character)MemberwiseClone();
		}
	}

	public class FriendInvitation
	{
		public int Id { get; set; }
		public int FromUserId { get; set; }
		public int ToUserId { get; set; }
		public DateTime CreatedAt { get; set; }
	}

	public class MultiplayerInvitation
	{
		public int Id { get; set; }
		public int SenderId { get; set; }
		public int ReceiverId { get; set; }
		public string Message { get; set; }
		public string GameData { get; set; }
		public string Status { get; set; }
		public DateTime CreatedAt { get; set; }
		public DateTime ValidUntil { get; set; }
	}

	public class NewsletterSubscription
	{
		public string Email { get; set; }
		public string ParentsEmail { get; set; }
		public List<string> NewsletterNames { get; set; } = new List<string>();
		public int? UserId { get; set; }
		public DateTime At { get; set; }
	}

	public class AbuseReport
	{
		public string Sender { get; set; }
		public string HandleReported { get; set; }
		public string Reason { get; set; }
		public int? UserId { get; set; }
		public DateTime At { get; set; }
	}
}
