// Stand-in for the game's web server: the endpoints that src/JALVIBEXServerManager.cs calls, each answering in the shape
// its callers in src/ parse. Book codes are never accepted and no account owns a book: that check stays in force.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
	public class Api
	{
		// Character slots of an account (used plus empty); the game shows up to 8 with a locked one past the last.
		const int CharacterSlots = 4;
		// A friend counts as online while the game's heartbeat (every 120 s) keeps reaching the server.
		static readonly TimeSpan OnlineWindow = TimeSpan.FromMinutes(5);

		// Words offered for screen names (first and second word); the server adds a number as the third.
		static readonly Dictionary<string, string[]> ScreenNameWords = new Dictionary<string, string[]>
		{
			{ "Animals", new[] { "Wolf", "Falcon", "Panda", "Tiger", "Otter", "Bear", "Eagle", "Leopard" } },
			{ "Colours", new[] { "Red", "Blue", "Green", "Gold", "Silver", "Amber" } },
			{ "Nature", new[] { "River", "Storm", "Forest", "Stone", "Moon", "Sun" } },
			{ "Qualities", new[] { "Swift", "Brave", "Clever", "Bold", "Loyal", "Quiet" } },
		};

		readonly Store m_Store;
		readonly string m_ImagesFolder;

		public Api(Store a_Store, string a_ImagesFolder)
		{
			m_Store = a_Store;
			m_ImagesFolder = a_ImagesFolder;
		}

		public void Map(IEndpointRouteBuilder app)
		{
			app.MapGet("/api/server-time.json", Json(ServerTime, false));
			app.MapPost("/api/login.json", Json(Login, false));

			app.MapGet("/plus/registration/screenname/categories.json", Json(ScreenNameCategories, false));
			app.MapPost("/plus/registration/screenname.json", Json(ScreenNameNumber, false));
			app.MapPost("/plus/registration.json", Json(Register, false));
			app.MapPost("/plus/account_recovery.json", Json(AccountRecovery, false));
			app.MapPost("/plus/account_recovery.json/kups.json", Json(AccountRecoveryAnswer, false));

			app.MapGet("/api/user.json", Json(GetProfile));
			app.MapPut("/api/user.json", Json(UpdateProfile));
			app.MapPost("/api/users/currency.json", Json(AddCurrency));
			app.MapPut("/api/website_status.json", Json(SetWebsiteStatus));

			app.MapGet("/api/characters.json", Json(GetCharacters));
			app.MapPost("/api/characters.json", Json(CreateCharacter));
			app.MapPut("/api/characters/{id:int}", Json(UpdateCharacter));
			app.MapDelete("/api/characters/{id:int}", Json(DeleteCharacter));
			app.MapPost("/api/characters/{id:int}/avatar.json", Upload(r => UploadImage(r, "avatar")));
			app.MapPost("/api/characters/{id:int}/room.json", Upload(r => UploadImage(r, "room")));

			app.MapGet("/api/games/1/savegame.json", Json(GetSaveGame));
			app.MapPost("/api/games/1/savegame.json", Json(PostSaveGame));

			app.MapGet("/api/achievements.json", Json(GetMedals));
			app.MapGet("/api/{userId:int}/achievements.json", Json(GetPublicMedals, false));
			app.MapPost("/api/achievements.json", Json(PostMedal));
			app.MapPost("/api/achievements/multiple.json", Json(PostMedals));

			app.MapGet("/api/friends.json", Json(GetFriends));
			app.MapGet("/api/friends/invitations.json", Json(GetFriendInvitations));
			app.MapPost("/api/friends/invitations.json", Json(InviteFriend));
			app.MapPost("/api/friends/invitations/{id:int}/accept.json", Json(AcceptFriendInvitation));
			app.MapDelete("/api/friends/invitations/{id:int}.json", Json(RejectFriendInvitation));
			app.MapDelete("/api/friends/{id:int}.json", Json(RemoveFriend));
			app.MapGet("/api/friends/blocked.json", Json(GetBlocked));
			app.MapPost("/api/friends/{id:int}/block.json", Json(BlockUser));
			app.MapDelete("/api/friends/{id:int}/block.json", Json(UnblockUser));

			app.MapPost("/api/multiplayer/invitations.json", Json(SendMultiplayerInvitation));
			app.MapGet("/api/multiplayer/invitations.json", Json(r => ListMultiplayerInvitations(r, false)));
			app.MapGet("/api/multiplayer/invitations/sent_by_me.json", Json(r => ListMultiplayerInvitations(r, true)));
			app.MapPut("/api/multiplayer/invitations/{id:int}/accept.json", Json(r => AnswerMultiplayerInvitation(r, "accepted")));
			app.MapPut("/api/multiplayer/invitations/{id:int}/decline.json", Json(r => AnswerMultiplayerInvitation(r, "declined")));
			app.MapGet("/api/multiplayer/wait_time.json", Json(GetWaitTime));
			app.MapPost("/api/multiplayer/wait_time.json", Json(SubmitWaitTime));

			app.MapPost("/api/newsletter-subscriptions.json", Json(SubscribeNewsletter, false));
			app.MapGet("/api/crisp/rmf/check_content", Json(CheckContent, false));
			app.MapGet("/Rmf/AbuseReport", Json(AbuseReport, false));

			app.MapGet("/api/digitizables", Json(GetDigitizables));
			app.MapPost("/api/redeem_code.json", Json(RedeemCode));
		}

		#region Request plumbing
		RequestDelegate Json(Func<Request, Result> a_Handler, bool a_NeedsUser = true)
		{
			return async ctx =>
			{
				JsonObject body = await Web.ReadJson(ctx);
				if (body == null)
				{
					await Web.Reply(ctx, Web.Fail(400, "The request body is not a JSON object."));
					return;
				}
				await Web.Reply(ctx, Run(new Request { Context = ctx, Body = body }, a_Handler, a_NeedsUser));
			};
		}

		RequestDelegate Upload(Func<Request, Result> a_Handler)
		{
			return async ctx =>
			{
				if (!ctx.Request.HasFormContentType)
				{
					await Web.Reply(ctx, Web.Fail(400, "The request is not a form."));
					return;
				}
				IFormCollection form = await ctx.Request.ReadFormAsync();
				await Web.Reply(ctx, Run(new Request { Context = ctx, Body = new JsonObject(), Form = form }, a_Handler, true));
			};
		}

		Result Run(Request a_Request, Func<Request, Result> a_Handler, bool a_NeedsUser)
		{
			lock (m_Store)
			{
				try
				{
					a_Request.User = m_Store.UserByToken(a_Request.Context.Request.Headers["Auth-Token"]);
					if (a_Request.User != null)
					{
						a_Request.User.LastActionAt = DateTime.UtcNow;
					}
					else if (a_NeedsUser)
					{
						return Web.Fail(401, "You need to sign in or sign up before continuing.");
					}
					return a_Handler(a_Request);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					return Web.Fail(500, "Internal server error.");
				}
			}
		}
		#endregion

		#region Server time, log-in, registration, account recovery
		Result ServerTime(Request r)
		{
			return Web.Ok(new JsonObject { ["server_time"] = Web.Iso(DateTime.UtcNow) });
		}

		Result Login(Request r)
		{
			User user = m_Store.UserByName(Web.Str(r.Body, "username") ?? string.Empty);
			if (user == null || !user.CheckPassword(Web.Str(r.Body, "password")))
			{
				return Web.Fail(401, "Invalid credentials.");
			}
			string token = user.NewToken();
			user.LastActionAt = DateTime.UtcNow;
			m_Store.Save();
			return Web.Ok(new JsonObject
			{
				["token"] = token,
				["user_id"] = user.Id,
				["user"] = UserSummary(user),
			});
		}

		static JsonObject UserSummary(User a_User)
		{
			return new JsonObject
			{
				["id"] = a_User.Id,
				["username"] = a_User.Username,
				["account_type"] = a_User.AccountType,
			};
		}

		Result ScreenNameCategories(Request r)
		{
			JsonObject categories = new JsonObject();
			foreach (KeyValuePair<string, string[]> c in ScreenNameWords)
			{
				categories[c.Key] = new JsonArray(c.Value.Select(w => (JsonNode)w).ToArray());
			}
			return Web.Ok(new JsonObject { ["categories"] = categories });
		}

		static bool IsScreenNameWord(string a_Word)
		{
			return !string.IsNullOrEmpty(a_Word) && ScreenNameWords.Values.Any(words => words.Contains(a_Word));
		}

		Result ScreenNameNumber(Request r)
		{
			JsonObject screenname = Web.Obj(r.Body, "screenname");
			string word1 = Web.Str(screenname, "username_word_1");
			string word2 = Web.Str(screenname, "username_word_2");
			if (!IsScreenNameWord(word1) || !IsScreenNameWord(word2))
			{
				return Web.Fail(422, new Dictionary<string, string> { { "username", "must be made of the offered words" } });
			}
			int number = 1;
			while (m_Store.UserByName(word1 + word2 + number) != null)
			{
				number++;
			}
			return Web.Ok(new JsonObject
			{
				["screenname"] = new JsonObject
				{
					["username_word_1"] = word1,
					["username_word_2"] = word2,
					["username_word_3"] = number.ToString(),
				},
			});
		}

		Result Register(Request r)
		{
			string word1 = Web.Str(r.Body, "username_word_1");
			string word2 = Web.Str(r.Body, "username_word_2");
			string word3 = Web.Str(r.Body, "username_word_3");
			JsonObject userDict = Web.Obj(r.Body, "user");
			string password = Web.Str(userDict, "password");
			string confirmation = Web.Str(userDict, "password_confirmation");
			string email = Web.Str(userDict, "email");

			Dictionary<string, string> errors = new Dictionary<string, string>();
			int number;
			if (!IsScreenNameWord(word1) || !IsScreenNameWord(word2) || !int.TryParse(word3, out number) || number < 1)
			{
				errors["username"] = "must be made of the offered words and a number";
			}
			else if (m_Store.UserByName(word1 + word2 + word3) != null)
			{
				errors["username"] = "has already been taken";
			}
			if (string.IsNullOrEmpty(password))
			{
				errors["password"] = "can't be blank";
			}
			else if (password != confirmation)
			{
				errors["password_confirmation"] = "doesn't match Password";
			}
			if (string.IsNullOrWhiteSpace(email) || !email.Contains("@"))
			{
				errors["email"] = "is invalid";
			}
			if (errors.Count > 0)
			{
				return Web.Fail(422, errors);
			}

			User user = new User
			{
				Id = m_Store.NextUserId++,
				Username = word1 + word2 + word3,
				Email = email.Trim(),
				CreatedAt = DateTime.UtcNow,
			};
			user.SetPassword(password);
			string token = user.NewToken();
			m_Store.Users.Add(user);
			m_Store.Save();

			JsonObject summary = UserSummary(user);
			summary["email"] = user.Email;
			// The game logs in right after with the password it reads back from this answer; only its hash is kept.
			summary["password"] = password;
			return Web.Created(new JsonObject
			{
				["token"] = token,
				["user_id"] = user.Id,
				["user"] = summary,
			});
		}

		Result AccountRecovery(Request r)
		{
			string username = Web.Str(r.Body, "username");
			string email = Web.Str(r.Body, "email");
			User user = m_Store.Users.Find(u =>
				(string.IsNullOrEmpty(username) || string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase)) &&
				(string.IsNullOrEmpty(email) || string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase)));
			if (user == null || (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(email)))
			{
				return Web.Fail(404, "No account matches that username and email.");
			}
			// No account has a secret question and no mail service stands behind this server: the request is only noted.
			Console.WriteLine("Account recovery asked for user " + user.Id + " (no mail is sent by this stand-in).");
			return new Result(200, null);
		}

		Result AccountRecoveryAnswer(Request r)
		{
			return Web.Fail(422, "No secret question is set for this account.");
		}
		#endregion

		#region Profile, currency, online status, save game
		static JsonObject Profile(User a_User)
		{
			JsonObject profile = UserSummary(a_User);
			profile["empty_character_slots"] = 0;
			profile["gold_balance"] = a_User.GoldBalance;
			profile["gold_total"] = a_User.GoldTotal;
			profile["greenheart_tokens_balance"] = a_User.TokensBalance;
			profile["greenheart_tokens_total"] = a_User.TokensTotal;
			profile["play_time"] = a_User.PlayTime;
			profile["quests_completed_total"] = a_User.QuestsCompletedTotal;
			profile["enemies_defeated"] = a_User.EnemiesDefeated;
			profile["obstacle_course_high_score"] = a_User.ObstacleCourseHighScore;
			profile["game_status"] = a_User.GameStatus ?? "not set";
			profile["game_settings"] = a_User.GameSettings;
			if (a_User.LastBonusAt != null)
			{
				profile["last_bonus_at"] = a_User.LastBonusAt;
			}
			return profile;
		}

		JsonObject ProfileOf(User a_User)
		{
			JsonObject profile = Profile(a_User);
			profile["empty_character_slots"] = Math.Max(0, CharacterSlots - m_Store.Characters.Count(c => c.UserId == a_User.Id));
			return profile;
		}

		Result GetProfile(Request r)
		{
			return Web.Ok(ProfileOf(r.User));
		}

		Result UpdateProfile(Request r)
		{
			JsonObject fields = Web.Obj(r.Body, "user") ?? new JsonObject();
			Dictionary<string, string> errors = new Dictionary<string, string>();
			// Everything is checked before anything is taken, so a refused request changes nothing.
			User u = r.User;
			int highScore = u.ObstacleCourseHighScore, quests = u.QuestsCompletedTotal, playTime = u.PlayTime, enemies = u.EnemiesDefeated;
			SetInt(fields, "obstacle_course_high_score", v => highScore = v, errors);
			SetInt(fields, "quests_completed_total", v => quests = v, errors);
			SetInt(fields, "play_time", v => playTime = v, errors);
			SetInt(fields, "enemies_defeated", v => enemies = v, errors);
			string lastBonusAt = u.LastBonusAt;
			if (Web.Has(fields, "last_bonus_at"))
			{
				lastBonusAt = Web.Str(fields, "last_bonus_at");
				DateTime parsed;
				if (lastBonusAt == null || !DateTime.TryParse(lastBonusAt, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out parsed))
				{
					errors["last_bonus_at"] = "is not a time";
				}
			}
			if (errors.Count > 0)
			{
				return Web.Fail(422, errors);
			}
			u.ObstacleCourseHighScore = highScore;
			u.QuestsCompletedTotal = quests;
			u.PlayTime = playTime;
			u.EnemiesDefeated = enemies;
			u.LastBonusAt = lastBonusAt;
			if (Web.Has(fields, "game_status"))
			{
				u.GameStatus = Web.Str(fields, "game_status");
			}
			if (Web.Has(fields, "game_settings"))
			{
				u.GameSettings = Web.Str(fields, "game_settings");
			}
			m_Store.Save();
			return Web.Ok(ProfileOf(u));
		}

		static void SetInt(JsonObject a_Fields, string a_Key, Action<int> a_Set, Dictionary<string, string> a_Errors)
		{
			if (!Web.Has(a_Fields, a_Key))
			{
				return;
			}
			int value;
			if (Web.TryInt(Web.Str(a_Fields, a_Key), out value))
			{
				a_Set(value);
			}
			else
			{
				a_Errors[a_Key] = "is not a number";
			}
		}

		static void SetDouble(JsonObject a_Fields, string a_Key, Action<double> a_Set, Dictionary<string, string> a_Errors)
		{
			if (!Web.Has(a_Fields, a_Key))
			{
				return;
			}
			double value;
			if (Web.TryDouble(Web.Str(a_Fields, a_Key), out value))
			{
				a_Set(value);
			}
			else
			{
				a_Errors[a_Key] = "is not a number";
			}
		}

		Result AddCurrency(Request r)
		{
			JsonObject fields = Web.Obj(r.Body, "user") ?? new JsonObject();
			Dictionary<string, string> errors = new Dictionary<string, string>();
			int gold = 0, tokens = 0;
			SetInt(fields, "gold_amount", v => gold = v, errors);
			SetInt(fields, "greenheart_tokens_amount", v => tokens = v, errors);
			User u = r.User;
			if (u.GoldBalance + (long)gold < 0)
			{
				errors["gold_amount"] = "would make the balance negative";
			}
			if (u.TokensBalance + (long)tokens < 0)
			{
				errors["greenheart_tokens_amount"] = "would make the balance negative";
			}
			if (errors.Count > 0)
			{
				return Web.Fail(422, errors);
			}
			u.GoldBalance += gold;
			u.TokensBalance += tokens;
			// The totals count what was gained.
			u.GoldTotal += Math.Max(0, gold);
			u.TokensTotal += Math.Max(0, tokens);
			m_Store.Save();
			return Web.Ok(new JsonObject
			{
				["gold_balance"] = u.GoldBalance,
				["gold_total"] = u.GoldTotal,
				["greenheart_tokens_balance"] = u.TokensBalance,
				["greenheart_tokens_total"] = u.TokensTotal,
			});
		}

		Result SetWebsiteStatus(Request r)
		{
			JsonObject status = Web.Obj(r.Body, "website_status") ?? new JsonObject();
			Dictionary<string, string> errors = new Dictionary<string, string>();
			SetInt(status, "priority", v => r.User.WebsiteStatusPriority = v, errors);
			if (errors.Count > 0)
			{
				return Web.Fail(422, errors);
			}
			r.User.WebsiteStatusDescription = Web.Str(status, "description");
			r.User.WebsiteStatusAt = DateTime.UtcNow;
			m_Store.Save();
			return Web.Ok(new JsonObject
			{
				["priority"] = r.User.WebsiteStatusPriority,
				["description"] = r.User.WebsiteStatusDescription,
				["updated_at"] = Web.Iso(r.User.WebsiteStatusAt),
			});
		}

		static JsonObject SaveGameJson(User a_User)
		{
			return new JsonObject
			{
				["data"] = a_User.SaveGameData,
				["updated_at"] = Web.Iso(a_User.SaveGameUpdatedAt),
			};
		}

		Result GetSaveGame(Request r)
		{
			return Web.Ok(SaveGameJson(r.User));
		}

		Result PostSaveGame(Request r)
		{
			JsonObject save = Web.Obj(r.Body, "savegame");
			if (!Web.Has(save, "data"))
			{
				return Web.Fail(422, new Dictionary<string, string> { { "data", "can't be blank" } });
			}
			r.User.SaveGameData = Web.Str(save, "data");
			r.User.SaveGameUpdatedAt = DateTime.UtcNow;
			m_Store.Save();
			return Web.Created(SaveGameJson(r.User));
		}
		#endregion

		#region Characters
		JsonObject CharacterJson(Character c, HttpContext a_Ctx)
		{
			return new JsonObject
			{
				["id"] = c.Id,
				["name"] = c.Name,
				["primary"] = c.Primary ? 1 : 0,
				["active"] = c.Active,
				["level"] = c.Level,
				["pet_name"] = c.PetName,
				["pet_type"] = c.PetType,
				["bond_level"] = Web.Num(c.BondLevel),
				["max_bond_level"] = Web.Num(c.MaxBondLevel),
				["fortitude"] = c.Fortitude,
				["weapon_damage"] = Web.Num(c.WeaponDamage),
				["weapon_speed"] = Web.Num(c.WeaponSpeed),
				["ranged_damage"] = Web.Num(c.RangedDamage),
				["ranged_speed"] = Web.Num(c.RangedSpeed),
				["critical_hit"] = c.CriticalHit,
				["movement"] = Web.Num(c.Movement),
				["armor"] = Web.Num(c.Armor),
				["savegame"] = c.SaveGame,
				["appearance"] = c.Appearance,
				["equipment_slots"] = c.EquipmentSlots,
				["pet_equipment_slots"] = c.PetEquipmentSlots,
				["equipped_skills"] = c.EquippedSkills,
				["unlocked_skills"] = c.UnlockedSkills,
				["inventory"] = c.Inventory,
				["unique_event_data"] = c.UniqueEventData,
				["avatar"] = new JsonObject { ["url"] = ImageUrl(c.AvatarFile, a_Ctx) },
				["room"] = new JsonObject { ["url"] = ImageUrl(c.RoomFile, a_Ctx) },
				["region_name"] = string.Empty,
				["created_at"] = Web.Iso(c.CreatedAt),
				["updated_at"] = Web.Iso(c.UpdatedAt),
			};
		}

		static string ImageUrl(string a_File, HttpContext a_Ctx)
		{
			return a_File == null ? null : a_Ctx.Request.Scheme + "://" + a_Ctx.Request.Host + "/images/" + a_File;
		}

		// Fields are sent as text; each one present is taken.
		static Dictionary<string, string> ApplyCharacterFields(Character c, JsonObject f)
		{
			Dictionary<string, string> errors = new Dictionary<string, string>();
			if (Web.Has(f, "name")) c.Name = Web.Str(f, "name");
			if (Web.Has(f, "primary"))
			{
				bool primary;
				if (Web.TryBool(Web.Str(f, "primary"), out primary)) c.Primary = primary;
				else errors["primary"] = "is not true or false";
			}
			if (Web.Has(f, "active"))
			{
				bool active;
				if (Web.TryBool(Web.Str(f, "active"), out active)) c.Active = active;
				else errors["active"] = "is not true or false";
			}
			if (Web.Has(f, "pet_name")) c.PetName = Web.Str(f, "pet_name");
			if (Web.Has(f, "pet_type")) c.PetType = Web.Str(f, "pet_type");
			SetDouble(f, "bond_level", v => c.BondLevel = v, errors);
			SetDouble(f, "max_bond_level", v => c.MaxBondLevel = v, errors);
			SetInt(f, "level", v => c.Level = v, errors);
			SetInt(f, "fortitude", v => c.Fortitude = v, errors);
			SetDouble(f, "weapon_damage", v => c.WeaponDamage = v, errors);
			SetDouble(f, "weapon_speed", v => c.WeaponSpeed = v, errors);
			SetDouble(f, "ranged_damage", v => c.RangedDamage = v, errors);
			SetDouble(f, "ranged_speed", v => c.RangedSpeed = v, errors);
			SetInt(f, "critical_hit", v => c.CriticalHit = v, errors);
			SetDouble(f, "movement", v => c.Movement = v, errors);
			SetDouble(f, "armor", v => c.Armor = v, errors);
			if (Web.Has(f, "savegame")) c.SaveGame = Web.Str(f, "savegame");
			if (Web.Has(f, "appearance")) c.Appearance = Web.Str(f, "appearance");
			if (Web.Has(f, "equipment_slots")) c.EquipmentSlots = Web.Str(f, "equipment_slots");
			if (Web.Has(f, "pet_equipment_slots")) c.PetEquipmentSlots = Web.Str(f, "pet_equipment_slots");
			if (Web.Has(f, "equipped_skills")) c.EquippedSkills = Web.Str(f, "equipped_skills");
			if (Web.Has(f, "unlocked_skills")) c.UnlockedSkills = Web.Str(f, "unlocked_skills");
			if (Web.Has(f, "inventory")) c.Inventory = Web.Str(f, "inventory");
			if (Web.Has(f, "unique_event_data")) c.UniqueEventData = Web.Str(f, "unique_event_data");
			return errors;
		}

		Character OwnCharacter(Request r)
		{
			int id = r.RouteInt("id");
			return m_Store.Characters.Find(c => c.Id == id && c.UserId == r.User.Id);
		}

		Result GetCharacters(Request r)
		{
			JsonArray list = new JsonArray();
			foreach (Character c in m_Store.Characters.Where(c => c.UserId == r.User.Id).OrderBy(c => c.Id))
			{
				list.Add(CharacterJson(c, r.Context));
			}
			return Web.Ok(list);
		}

		Result CreateCharacter(Request r)
		{
			JsonObject fields = Web.Obj(r.Body, "character") ?? new JsonObject();
			List<Character> own = m_Store.Characters.Where(c => c.UserId == r.User.Id).ToList();
			if (own.Count >= CharacterSlots)
			{
				return Web.Fail(422, new Dictionary<string, string> { { "base", "No empty character slot is left." } });
			}
			Character character = new Character { UserId = r.User.Id, Level = 1, WeaponDamage = 1, WeaponSpeed = 1, RangedDamage = 1, RangedSpeed = 1, Movement = 1, CreatedAt = DateTime.UtcNow };
			Dictionary<string, string> errors = ApplyCharacterFields(character, fields);
			if (string.IsNullOrWhiteSpace(character.Name))
			{
				errors["name"] = "can't be blank";
			}
			else if (own.Any(c => string.Equals(c.Name, character.Name, StringComparison.Ordinal)))
			{
				// The game keys its heroes' saves by name.
				errors["name"] = "has already been taken";
			}
			if (errors.Count > 0)
			{
				return Web.Fail(422, errors);
			}
			character.Id = m_Store.NextCharacterId++;
			character.UpdatedAt = character.CreatedAt;
			m_Store.Characters.Add(character);
			m_Store.Save();
			return Web.Created(CharacterJson(character, r.Context));
		}

		Result UpdateCharacter(Request r)
		{
			Character character = OwnCharacter(r);
			if (character == null)
			{
				return Web.Fail(404, "No such character.");
			}
			JsonObject fields = Web.Obj(r.Body, "character") ?? new JsonObject();
			// Changes are checked on a copy, so a refused request changes nothing.
			Character copy = character.Clone();
			Dictionary<string, string> errors = ApplyCharacterFields(copy, fields);
			if (string.IsNullOrWhiteSpace(copy.Name))
			{
				errors["name"] = "can't be blank";
			}
			else if (m_Store.Characters.Any(c => c.UserId == r.User.Id && c.Id != copy.Id && string.Equals(c.Name, copy.Name, StringComparison.Ordinal)))
			{
				errors["name"] = "has already been taken";
			}
			if (errors.Count > 0)
			{
				return Web.Fail(422, errors);
			}
			character = copy;
			m_Store.Characters[m_Store.Characters.FindIndex(c => c.Id == copy.Id)] = character;
			if (character.Active)
			{
				// One active character per account: the one the player chose last.
				foreach (Character other in m_Store.Characters.Where(c => c.UserId == r.User.Id && c.Id != character.Id))
				{
					other.Active = false;
				}
			}
			character.UpdatedAt = DateTime.UtcNow;
			m_Store.Save();
			return Web.Ok(CharacterJson(character, r.Context));
		}

		Result DeleteCharacter(Request r)
		{
			Character character = OwnCharacter(r);
			if (character == null)
			{
				return Web.Fail(404, "No such character.");
			}
			m_Store.Characters.Remove(character);
			DeleteImage(character.AvatarFile);
			DeleteImage(character.RoomFile);
			m_Store.Save();
			return Web.Ok(new JsonObject());
		}

		void DeleteImage(string a_File)
		{
			if (a_File != null)
			{
				File.Delete(Path.Combine(m_ImagesFolder, a_File));
			}
		}

		Result UploadImage(Request r, string a_Field)
		{
			Character character = OwnCharacter(r);
			if (character == null)
			{
				return Web.Fail(404, "No such character.");
			}
			IFormFile file = r.Form.Files.GetFile(a_Field);
			if (file == null || file.Length == 0)
			{
				return Web.Fail(422, new Dictionary<string, string> { { a_Field, "can't be blank" } });
			}
			byte[] bytes;
			using (MemoryStream ms = new MemoryStream())
			{
				file.CopyTo(ms);
				bytes = ms.ToArray();
			}
			string extension = bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == (byte)'P' ? ".png" : bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8 ? ".jpg" : ".bin";
			string name = a_Field + "-" + character.Id + "-" + DateTime.UtcNow.Ticks + extension;
			File.WriteAllBytes(Path.Combine(m_ImagesFolder, name), bytes);
			if (a_Field == "avatar")
			{
				DeleteImage(character.AvatarFile);
				character.AvatarFile = name;
			}
			else
			{
				DeleteImage(character.RoomFile);
				character.RoomFile = name;
			}
			m_Store.Save();
			return Web.Ok(CharacterJson(character, r.Context));
		}
		#endregion

		#region Medals
		// Only the medals won: the game takes every medal listed as won (MedalFramework.GotMedalsList).
		static JsonArray MedalList(User a_User)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<string, Medal> m in a_User.Medals.Where(m => m.Value.Completed).OrderBy(m => m.Value.UpdatedAt))
			{
				list.Add(MedalJson(m.Key, m.Value));
			}
			return list;
		}

		static JsonObject MedalJson(string a_Id, Medal a_Medal)
		{
			return new JsonObject
			{
				["achievable_id"] = a_Id,
				["completed"] = a_Medal.Completed,
				["progress"] = a_Medal.Progress,
				["game_id"] = 1,
				["updated_at"] = Web.Iso(a_Medal.UpdatedAt),
			};
		}

		Result GetMedals(Request r)
		{
			return Web.Ok(MedalList(r.User));
		}

		Result GetPublicMedals(Request r)
		{
			User user = m_Store.UserById(r.RouteInt("userId"));
			return user == null ? Web.Fail(404, "No such user.") : Web.Ok(MedalList(user));
		}

		// The count each counted medal is won at, in the progress the game posts for it (src/DungeonStateManager.cs,
		// src/PlayerBaseCombatData.cs, src/MerchantScript.cs; src/WinMenu.cs awards the Heroic one at its count 38,
		// which it posts less two).
		static readonly Dictionary<string, int> MedalGoals = new Dictionary<string, int>
		{
			{ "SA_GAME_13", 100 }, { "SA_GAME_14", 1000 }, { "SA_GAME_15", 2500 }, { "SA_GAME_16", 5000 }, { "SA_GAME_17", 10000 },
			{ "SA_GAME_9", 10 }, { "SA_GAME_10", 100 }, { "SA_GAME_11", 500 }, { "SA_GAME_12", 1000 }, { "SA_GAME_18", 36 },
			{ "SA_GAME_41", 1000 }, { "SA_GAME_42", 10000 }, { "SA_GAME_43", 100000 }, { "SA_GAME_44", 1000000 }, { "SA_GAME_45", 10000000 },
			{ "SA_GAME_46", 10 }, { "SA_GAME_47", 250 }, { "SA_GAME_48", 500 }, { "SA_GAME_49", 1000 }, { "SA_GAME_50", 2000 },
			{ "SA_GAME_51", 5 }, { "SA_GAME_52", 10 }, { "SA_GAME_53", 20 }, { "SA_GAME_54", 30 }, { "SA_GAME_55", 40 },
			{ "SA_GAME_56", 5 }, { "SA_GAME_57", 10 }, { "SA_GAME_58", 20 }, { "SA_GAME_59", 30 }, { "SA_GAME_60", 40 },
			{ "SA_GAME_61", 5 }, { "SA_GAME_62", 10 }, { "SA_GAME_63", 20 }, { "SA_GAME_64", 30 }, { "SA_GAME_65", 40 },
			{ "SA_GAME_66", 5 }, { "SA_GAME_67", 10 }, { "SA_GAME_68", 20 }, { "SA_GAME_69", 30 }, { "SA_GAME_70", 40 },
			{ "SA_GAME_86", 5 }, { "SA_GAME_87", 15 }, { "SA_GAME_88", 30 },
		};

		// A medal the game posts alone is one it has awarded (MedalFramework.GetMedal), unless the progress posted
		// with it is below its goal; a series posted at once is the player's progress towards each (won or not),
		// which wins none. A progress sent is his current count.
		JsonObject RecordMedal(User a_User, JsonObject a_Fields, bool a_Won, Dictionary<string, string> a_Errors)
		{
			string id = Web.Str(a_Fields, "achievable_id");
			if (string.IsNullOrEmpty(id))
			{
				a_Errors["achievable_id"] = "can't be blank";
				return null;
			}
			int? progress = null;
			SetInt(a_Fields, "progress", v => progress = v, a_Errors);
			if (a_Errors.Count > 0)
			{
				return null;
			}
			Medal medal;
			if (!a_User.Medals.TryGetValue(id, out medal))
			{
				medal = new Medal();
				a_User.Medals[id] = medal;
			}
			int goal;
			if (progress.HasValue && MedalGoals.TryGetValue(id, out goal))
			{
				a_Won &= progress.Value >= goal;
			}
			medal.Completed |= a_Won;
			if (progress.HasValue)
			{
				medal.Progress = progress;
			}
			medal.UpdatedAt = DateTime.UtcNow;
			return MedalJson(id, medal);
		}

		Result PostMedal(Request r)
		{
			Dictionary<string, string> errors = new Dictionary<string, string>();
			JsonObject medal = RecordMedal(r.User, Web.Obj(r.Body, "achievement"), true, errors);
			if (medal == null)
			{
				return Web.Fail(422, errors);
			}
			m_Store.Save();
			return Web.Created(medal);
		}

		Result PostMedals(Request r)
		{
			JsonArray list = r.Body["achievements"] as JsonArray;
			if (list == null)
			{
				return Web.Fail(422, new Dictionary<string, string> { { "achievements", "can't be blank" } });
			}
			Dictionary<string, string> errors = new Dictionary<string, string>();
			List<JsonObject> entries = list.Select(n => n as JsonObject).ToList();
			if (entries.Any(e => e == null || string.IsNullOrEmpty(Web.Str(e, "achievable_id"))))
			{
				return Web.Fail(422, new Dictionary<string, string> { { "achievable_id", "can't be blank" } });
			}
			foreach (JsonObject e in entries)
			{
				int ignored;
				if (Web.Has(e, "progress") && Web.Str(e, "progress") != null && !Web.TryInt(Web.Str(e, "progress"), out ignored))
				{
					return Web.Fail(422, new Dictionary<string, string> { { "progress", "is not a number" } });
				}
			}
			JsonArray recorded = new JsonArray();
			foreach (JsonObject e in entries)
			{
				recorded.Add(RecordMedal(r.User, e, false, errors));
			}
			m_Store.Save();
			return Web.Created(new JsonObject { ["achievements"] = recorded });
		}
		#endregion

		#region Friends
		JsonObject FriendJson(User a_Friend)
		{
			bool online = a_Friend.WebsiteStatusAt.HasValue && DateTime.UtcNow - a_Friend.WebsiteStatusAt.Value < OnlineWindow;
			Character active = m_Store.Characters.Find(c => c.UserId == a_Friend.Id && c.Active);
			return new JsonObject
			{
				["user_id"] = a_Friend.Id,
				["username"] = a_Friend.Username,
				["favorite"] = false,
				["game_status"] = a_Friend.GameStatus ?? "not set",
				["last_action_at"] = Web.Iso(a_Friend.LastActionAt),
				["online"] = online,
				["website_status_description"] = a_Friend.WebsiteStatusDescription,
				["active_character"] = active == null ? null : new JsonObject
				{
					["id"] = active.Id,
					["name"] = active.Name,
					["level"] = active.Level,
					["pet_name"] = active.PetName,
					["region_name"] = string.Empty,
				},
			};
		}

		Result GetFriends(Request r)
		{
			int perPage, page;
			if (!Web.TryInt(r.Query("per_page"), out perPage) || perPage < 1)
			{
				perPage = 20;
			}
			if (!Web.TryInt(r.Query("page"), out page) || page < 1)
			{
				page = 1;
			}
			List<JsonObject> friends = r.User.FriendIds.Select(m_Store.UserById).Where(u => u != null)
				.OrderBy(u => u.Username, StringComparer.OrdinalIgnoreCase).Select(FriendJson).ToList();
			JsonArray pageList = new JsonArray();
			foreach (JsonObject f in friends.Skip((int)Math.Min(int.MaxValue, (long)(page - 1) * perPage)).Take(perPage))
			{
				pageList.Add(f);
			}
			return Web.Ok(new JsonObject
			{
				["total_count"] = friends.Count,
				["total_online"] = friends.Count(f => (bool)f["online"]),
				["per_page"] = perPage,
				["page"] = page,
				["friends"] = pageList,
			});
		}

		JsonObject FriendInvitationJson(FriendInvitation a_Invitation)
		{
			User from = m_Store.UserById(a_Invitation.FromUserId);
			User to = m_Store.UserById(a_Invitation.ToUserId);
			return new JsonObject
			{
				["id"] = a_Invitation.Id,
				["invited_by_user_id"] = a_Invitation.FromUserId,
				["username"] = from == null ? null : from.Username,
				["invited_user_id"] = a_Invitation.ToUserId,
				["invited_username"] = to == null ? null : to.Username,
				["created_at"] = Web.Iso(a_Invitation.CreatedAt),
			};
		}

		Result GetFriendInvitations(Request r)
		{
			JsonArray list = new JsonArray();
			foreach (FriendInvitation i in m_Store.FriendInvitations.Where(i => i.ToUserId == r.User.Id).OrderBy(i => i.Id))
			{
				list.Add(FriendInvitationJson(i));
			}
			return Web.Ok(list);
		}

		Result InviteFriend(Request r)
		{
			User other = m_Store.UserByName(Web.Str(r.Body, "username") ?? string.Empty);
			if (other == null)
			{
				return Web.Fail(404, "No user has that username.");
			}
			if (other.Id == r.User.Id)
			{
				return Web.Fail(422, "You can't add yourself as a friend.");
			}
			if (r.User.FriendIds.Contains(other.Id))
			{
				return Web.Fail(422, "You are already friends.");
			}
			if (m_Store.FriendInvitations.Any(i => i.FromUserId == r.User.Id && i.ToUserId == other.Id))
			{
				return Web.Fail(422, "You have already sent a friend request to this user.");
			}
			FriendInvitation invitation = new FriendInvitation
			{
				Id = m_Store.NextFriendInvitationId++,
				FromUserId = r.User.Id,
				ToUserId = other.Id,
				CreatedAt = DateTime.UtcNow,
			};
			m_Store.FriendInvitations.Add(invitation);
			m_Store.Save();
			return Web.Created(FriendInvitationJson(invitation));
		}

		Result AcceptFriendInvitation(Request r)
		{
			int id = r.RouteInt("id");
			FriendInvitation invitation = m_Store.FriendInvitations.Find(i => i.Id == id && i.ToUserId == r.User.Id);
			User from = invitation == null ? null : m_Store.UserById(invitation.FromUserId);
			if (from == null)
			{
				return Web.Fail(404, "No such friend request.");
			}
			if (!r.User.FriendIds.Contains(from.Id)) r.User.FriendIds.Add(from.Id);
			if (!from.FriendIds.Contains(r.User.Id)) from.FriendIds.Add(r.User.Id);
			m_Store.FriendInvitations.RemoveAll(i => (i.FromUserId == from.Id && i.ToUserId == r.User.Id) || (i.FromUserId == r.User.Id && i.ToUserId == from.Id));
			m_Store.Save();
			return Web.Ok(FriendJson(from));
		}

		Result RejectFriendInvitation(Request r)
		{
			int id = r.RouteInt("id");
			int removed = m_Store.FriendInvitations.RemoveAll(i => i.Id == id && (i.ToUserId == r.User.Id || i.FromUserId == r.User.Id));
			if (removed == 0)
			{
				return Web.Fail(404, "No such friend request.");
			}
			m_Store.Save();
			return Web.Ok(new JsonObject());
		}

		Result RemoveFriend(Request r)
		{
			int id = r.RouteInt("id");
			if (!r.User.FriendIds.Remove(id))
			{
				return Web.Fail(404, "That user is not your friend.");
			}
			User other = m_Store.UserById(id);
			if (other != null)
			{
				other.FriendIds.Remove(r.User.Id);
			}
			m_Store.Save();
			return Web.Ok(new JsonObject());
		}

		JsonObject BlockJson(Block a_Block)
		{
			User user = m_Store.UserById(a_Block.UserId);
			return new JsonObject
			{
				["blocked_user_id"] = a_Block.UserId,
				["username"] = user == null ? null : user.Username,
				["blocked_at"] = Web.Iso(a_Block.At),
			};
		}

		Result GetBlocked(Request r)
		{
			JsonArray list = new JsonArray();
			foreach (Block b in r.User.Blocks)
			{
				list.Add(BlockJson(b));
			}
			return Web.Ok(list);
		}

		Result BlockUser(Request r)
		{
			int id = r.RouteInt("id");
			if (m_Store.UserById(id) == null)
			{
				return Web.Fail(404, "No such user.");
			}
			if (id == r.User.Id)
			{
				return Web.Fail(422, "You can't block yourself.");
			}
			Block block = r.User.Blocks.Find(b => b.UserId == id);
			if (block == null)
			{
				block = new Block { UserId = id, At = DateTime.UtcNow };
				r.User.Blocks.Add(block);
				m_Store.Save();
			}
			return Web.Created(BlockJson(block));
		}

		Result UnblockUser(Request r)
		{
			int id = r.RouteInt("id");
			if (r.User.Blocks.RemoveAll(b => b.UserId == id) == 0)
			{
				return Web.Fail(404, "That user is not blocked.");
			}
			m_Store.Save();
			return Web.Ok(new JsonObject());
		}
		#endregion

		#region Multiplayer invitations and wait time
		JsonObject MultiplayerInvitationJson(MultiplayerInvitation a_Invitation)
		{
			User sender = m_Store.UserById(a_Invitation.SenderId);
			User receiver = m_Store.UserById(a_Invitation.ReceiverId);
			string status = a_Invitation.Status == "pending" && DateTime.UtcNow > a_Invitation.ValidUntil ? "expired" : a_Invitation.Status;
			return new JsonObject
			{
				["id"] = a_Invitation.Id,
				["sender_id"] = a_Invitation.SenderId,
				["sender_username"] = sender == null ? null : sender.Username,
				["receiver_id"] = a_Invitation.ReceiverId,
				["receiver_username"] = receiver == null ? null : receiver.Username,
				["message"] = a_Invitation.Message,
				["game_data"] = a_Invitation.GameData,
				["status"] = status,
				["created_at"] = Web.Iso(a_Invitation.CreatedAt),
				["valid_until"] = Web.Iso(a_Invitation.ValidUntil),
			};
		}

		Result SendMultiplayerInvitation(Request r)
		{
			JsonObject fields = Web.Obj(r.Body, "invitation") ?? new JsonObject();
			Dictionary<string, string> errors = new Dictionary<string, string>();
			int receiverId = 0, timeOut = 0;
			SetInt(fields, "receiver_id", v => receiverId = v, errors);
			SetInt(fields, "time_out", v => timeOut = v, errors);
			if (!errors.ContainsKey("receiver_id") && (m_Store.UserById(receiverId) == null || receiverId == r.User.Id))
			{
				errors["receiver_id"] = "is not another registered user";
			}
			if (!errors.ContainsKey("time_out") && timeOut <= 0)
			{
				errors["time_out"] = "must be greater than 0";
			}
			if (errors.Count > 0)
			{
				return Web.Fail(422, errors);
			}
			DateTime now = DateTime.UtcNow;
			MultiplayerInvitation invitation = new MultiplayerInvitation
			{
				Id = m_Store.NextMultiplayerInvitationId++,
				SenderId = r.User.Id,
				ReceiverId = receiverId,
				Message = Web.Str(fields, "message"),
				GameData = Web.Str(fields, "game_data"),
				Status = "pending",
				CreatedAt = now,
				ValidUntil = now.AddSeconds(timeOut),
			};
			m_Store.MultiplayerInvitations.Add(invitation);
			m_Store.Save();
			return Web.Created(MultiplayerInvitationJson(invitation));
		}

		Result ListMultiplayerInvitations(Request r, bool a_SentByMe)
		{
			JsonArray list = new JsonArray();
			foreach (MultiplayerInvitation i in m_Store.MultiplayerInvitations.Where(i => a_SentByMe ? i.SenderId == r.User.Id : i.ReceiverId == r.User.Id).OrderBy(i => i.Id))
			{
				list.Add(MultiplayerInvitationJson(i));
			}
			return Web.Ok(list);
		}

		Result AnswerMultiplayerInvitation(Request r, string a_Status)
		{
			int id = r.RouteInt("id");
			MultiplayerInvitation invitation = m_Store.MultiplayerInvitations.Find(i => i.Id == id && i.ReceiverId == r.User.Id);
			if (invitation == null)
			{
				return Web.Fail(404, "No such invitation.");
			}
			string status = (string)MultiplayerInvitationJson(invitation)["status"];
			if (status != "pending")
			{
				return Web.Fail(422, "The invitation is " + status + ".");
			}
			invitation.Status = a_Status;
			m_Store.Save();
			return Web.Ok(MultiplayerInvitationJson(invitation));
		}

		JsonObject WaitTimeJson()
		{
			JsonObject result = new JsonObject();
			if (m_Store.WaitTimeCount > 0)
			{
				result["average_wait_time"] = m_Store.WaitTimeSecondsTotal / m_Store.WaitTimeCount;
			}
			return result;
		}

		Result GetWaitTime(Request r)
		{
			return Web.Ok(WaitTimeJson());
		}

		Result SubmitWaitTime(Request r)
		{
			Dictionary<string, string> errors = new Dictionary<string, string>();
			int seconds = -1;
			SetInt(Web.Obj(r.Body, "wait_time"), "seconds", v => seconds = v, errors);
			if (errors.Count > 0 || seconds < 0)
			{
				return Web.Fail(422, new Dictionary<string, string> { { "seconds", "must be a number of seconds" } });
			}
			m_Store.WaitTimeSecondsTotal += seconds;
			m_Store.WaitTimeCount++;
			m_Store.Save();
			return Web.Created(WaitTimeJson());
		}
		#endregion

		#region Newsletter, chat moderation, books
		Result SubscribeNewsletter(Request r)
		{
			JsonObject fields = Web.Obj(r.Body, "newsletter_subscription") ?? new JsonObject();
			string email = Web.Str(fields, "email");
			string parentsEmail = Web.Str(fields, "parents_email");
			Dictionary<string, string> errors = new Dictionary<string, string>();
			if (string.IsNullOrWhiteSpace(email) || !email.Contains("@"))
			{
				errors["email"] = "is invalid";
			}
			if (!string.IsNullOrEmpty(parentsEmail) && !parentsEmail.Contains("@"))
			{
				errors["parents_email"] = "is invalid";
			}
			if (errors.Count > 0)
			{
				return Web.Fail(422, errors);
			}
			NewsletterSubscription subscription = new NewsletterSubscription
			{
				Email = email.Trim(),
				ParentsEmail = parentsEmail,
				UserId = r.User == null ? (int?)null : r.User.Id,
				At = DateTime.UtcNow,
			};
			JsonArray names = fields["newsletter_names"] as JsonArray;
			if (names != null)
			{
				subscription.NewsletterNames.AddRange(names.Select(n => n == null ? null : n.ToString()).Where(n => n != null));
			}
			m_Store.NewsletterSubscriptions.Add(subscription);
			m_Store.Save();
			JsonArray nameList = new JsonArray();
			foreach (string n in subscription.NewsletterNames)
			{
				nameList.Add(n);
			}
			return Web.Created(new JsonObject
			{
				["email"] = subscription.Email,
				["parents_email"] = subscription.ParentsEmail,
				["newsletter_names"] = nameList,
			});
		}

		// The moderation stand-in (Moderation.cs) masks blocked words, phone numbers and addresses and refuses them.
		Result CheckContent(Request r)
		{
			string content = r.Query("Content") ?? string.Empty;
			(string filtered, int result) = Moderation.Check(content);
			return Web.Ok(new JsonObject
			{
				["Original"] = content,
				["Filtered"] = filtered,
				["Result"] = result,
				["Error"] = null,
			});
		}

		Result AbuseReport(Request r)
		{
			m_Store.AbuseReports.Add(new AbuseReport
			{
				Sender = r.Query("Sender"),
				HandleReported = r.Query("HandleReported"),
				Reason = r.Query("Reason"),
				UserId = r.User == null ? (int?)null : r.User.Id,
				At = DateTime.UtcNow,
			});
			m_Store.Save();
			return Web.Ok(new JsonObject { ["Result"] = 0 });
		}

		// A book is owned only through a redeemed code, and no code is ever accepted: none is owned.
		Result GetDigitizables(Request r)
		{
			return Web.Ok(new JsonArray());
		}

		Result RedeemCode(Request r)
		{
			return Web.Fail(422, "The code is invalid.");
		}
		#endregion
	}
}
