// Stand-in for the game's server: answers the rest/... routes that LoginNetwork, BoardNetwork and PVPNetwork call.
// dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:8082 [--data FILE] [--versionCode N] [--versionName NAME] [--announcement TEXT]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

WebApplication app = WebApplication.CreateBuilder(args).Build();
// Non-ASCII text is written as is, not as \u escapes: the client strips every backslash from `data`.
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
string dataFile = app.Configuration["data"];
JsonObject db = dataFile != null && File.Exists(dataFile) ? JsonNode.Parse(File.ReadAllText(dataFile)).AsObject() : new JsonObject();
JsonObject accounts = Table("accounts"); // account id -> {password, token, character}
JsonObject redeemed = Table("redeemed"); // user id -> [gift codes]
JsonObject gifts = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gifts.json"))).AsObject(); // code -> gift id
var random = new Random();
string[] boardFields = { null, "reputation", "strength", "silver" };

Post("rest/user/signup", req =>
{
	string id = (string)req["id"];
	if (string.IsNullOrEmpty(id)) return Reply(false, 400, "id missing");
	if (accounts.ContainsKey(id)) return Reply(false, 409, "account exists");
	string token = Guid.NewGuid().ToString("N");
	accounts[id] = new JsonObject { ["password"] = (string)req["password"], ["token"] = token };
	return Reply(true, 200, "signed up", token);
});

Post("rest/user/login", req =>
{
	var account = accounts[(string)req["id"] ?? ""] as JsonObject;
	if (account == null || (string)account["password"] != (string)req["password"]) return Reply(false, 401, "wrong id or password");
	string token = Guid.NewGuid().ToString("N");
	account["token"] = token;
	return Reply(true, 200, "logged in", token);
});

// An activation code is a licence check that stays in force: no code is accepted.
Post("rest/user/activate", req => Reply(false, 403, "activation code " + (string)req["activationCode"] + " refused"));

Post("rest/system/version", req =>
{
	int versionCode = int.Parse(app.Configuration["versionCode"] ?? "1");
	bool outdated = ((int?)req["clientVersion"] ?? 0) < versionCode;
	return Reply(true, 200, "version for " + (string)req["platform"], JsonSerializer.Serialize(new
	{
		versionCode,
		versionName = app.Configuration["versionName"] ?? "1.0",
		requireFullDownload = outdated,
		critical = outdated,
		activationRequired = true,
		downloadUrl = "",
		description = app.Configuration["announcement"] ?? "欢迎来到江湖!=本服务器为本地测试服。",
		announcementId = 1
	}, json));
});

Post("rest/char/checkName", req =>
{
	string name = (string)req["charName"];
	if (Account(req) == null) return Reply(false, 401, "bad token");
	if (string.IsNullOrWhiteSpace(name)) return Reply(false, 400, "empty name");
	return NameHeldByOther(name, (string)req["id"]) ? Reply(false, 1001, "name taken") : Reply(true, 200, "name free");
});

Post("rest/char/createChar", req => StoreChar(req, true));
Post("rest/char/updateChar", req => StoreChar(req, false));

// The answer is a bare GameCharacterJson, not a NetworkResponse; failures are HTTP codes.
Post("rest/char/getRandomOpponent", req =>
{
	string id = (string)req["id"];
	if (Account(req) == null) return Results.StatusCode(401);
	var ranked = Ranked("strength");
	var others = ranked.Where(c => c.Key != id).ToList();
	// enemyIndex is the rank on the strength board the client worked out (the caller's own rank gives
	// the caller, whom the client masks); -1 (no board) or a rank nobody holds picks another at random.
	int index = (int?)req["enemyIndex"] ?? -1;
	if ((index < 0 || index >= ranked.Count) && others.Count == 0) return Results.StatusCode(404);
	var pick = index >= 0 && index < ranked.Count ? ranked[index] : others[random.Next(others.Count)];
	return Results.Content(pick.Value.ToJsonString(json), "application/json");
});

Post("rest/user/redeemGift", req =>
{
	string code = (string)req["id"] ?? "", user = (string)req["userId"] ?? "";
	if (!gifts.ContainsKey(code)) return Reply(false, 404, "unknown gift code");
	var used = redeemed[user] as JsonArray ?? (JsonArray)(redeemed[user] = new JsonArray());
	// 201 is the client's own code for a gift already redeemed.
	if (used.Any(c => (string)c == code)) return Reply(false, 201, "gift already redeemed");
	used.Add(code);
	return Reply(true, 200, (string)gifts[code]); // message = the gift id, which the client records
});

// Boards: 1 reputation, 2 strength, 3 silver. `data` is BoardData as a JSON string.
app.MapGet("rest/board/getBoard/{index:int}", (int index) =>
{
	if (index < 1 || index > 3) return Reply(false, 404, "no such board");
	lock (db)
	{
		string field = boardFields[index];
		var ranked = Ranked(field);
		int total = ranked.Count;
		var topList = ranked.Take(10).Select(c => BoardChar(c.Key, c.Value)).ToList();
		// The client always reads ten rows; ranks nobody holds are blank rows.
		while (topList.Count < 10) topList.Add(BoardChar("", new JsonObject()));
		// Eleven values, highest first: the value at every tenth of the ranking, then the lowest.
		int[] rankRangeList = Enumerable.Range(0, 11).Select(i => total == 0 ? 0 : Int(ranked[Math.Min(total - 1, i * total / 10)].Value, field)).ToArray();
		return Reply(true, 200, "board " + index, JsonSerializer.Serialize(new { topList, rankRangeList, total }, json));
	}
});

app.Run();

JsonObject Table(string name) => db[name] as JsonObject ?? (JsonObject)(db[name] = new JsonObject());

// Every POST carries a JSON body; the state is changed under one lock and written to --data FILE if given.
void Post(string route, Func<JsonObject, IResult> handle) => app.MapPost(route, async (HttpRequest request) =>
{
	string text = await new StreamReader(request.Body).ReadToEndAsync();
	lock (db)
	{
		IResult result = handle(JsonNode.Parse(text).AsObject());
		if (dataFile != null) File.WriteAllText(dataFile, db.ToJsonString(json));
		return result;
	}
});

IResult Reply(bool success, int intValue, string message, string data = null) => Results.Json(new { message, intValue, success, data }, json);

// The account named by id when the token is its current one, else null.
JsonObject Account(JsonObject req)
{
	var account = accounts[(string)req["id"] ?? ""] as JsonObject;
	return account != null && (string)req["token"] == (string)account["token"] ? account : null;
}

bool NameHeldByOther(string name, string id) => accounts.Any(a => a.Key != id && (string)a.Value["character"]?["charName"] == name);

IResult StoreChar(JsonObject req, bool create)
{
	var account = Account(req);
	var character = req["gameCharacter"] as JsonObject;
	string name = (string)character?["charName"];
	if (account == null) return Reply(false, 401, "bad token");
	if (string.IsNullOrWhiteSpace(name)) return Reply(false, 400, "no character name");
	if (NameHeldByOther(name, (string)req["id"])) return Reply(false, 1001, "name taken");
	if (create && account["character"] != null && (bool?)req["overwrite"] != true) return Reply(false, 409, "character exists");
	account["character"] = character.DeepClone();
	return Reply(true, 200, create ? "character created" : "character updated");
}

// Stored characters, highest value of the field first.
List<KeyValuePair<string, JsonNode>> Ranked(string field) =>
	accounts.Where(a => a.Value["character"] != null).Select(a => KeyValuePair.Create(a.Key, a.Value["character"])).OrderByDescending(c => Int(c.Value, field)).ToList();

int Int(JsonNode character, string field) => (int?)character[field] ?? 0;

object BoardChar(string id, JsonNode c) => new
{
	charId = id,
	name = (string)c["charName"] ?? "",
	genderF = (bool?)c["genderF"] ?? false,
	menpai = Int(c, "menpai"),
	strength = Int(c, "strength"),
	silver = Int(c, "silver"),
	reput = Int(c, "reputation"),
	headIndex = Int(c, "headIndex"),
	nickNames = new[] { 0, 0, 0 } // the client sends no titles
};
