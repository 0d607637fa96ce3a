// Stand-in for the vendor's API server (stubs/DalvatoApi), written for this app: the actions.
// Every answer is computed from the request's parameters and the JSON data set in the data folder
// (shared/API.md gives the shapes). Texts are {"en":..,"it":..} objects picked by `lang`; paths such
// as "/files/x.pdf" get this server's own base address when answered. The data folder also holds
// what the server writes: accounts.json (seeded from accounts.seed.json), feedback.jsonl,
// tokens.jsonl and log.jsonl.
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvatoApi;

class Api
{
    public readonly string Dir, Base;
    readonly JObject site, labels, catalog, academy, manuals, uc;
    readonly JArray roles;
    readonly object gate = new();

    public Api(string dir, string baseUrl)
    {
        Dir = dir;
        Base = baseUrl;
        site = (JObject)Load("site.json");
        labels = (JObject)Load("labels.json");
        catalog = (JObject)Load("catalog.json");
        academy = (JObject)Load("academy.json");
        manuals = (JObject)Load("manuals.json");
        uc = (JObject)Load("updatecenter.json");
        roles = (JArray)Load("roles.json");
    }

    JToken Load(string name) => JToken.Parse(File.ReadAllText(Path.Combine(Dir, name)));

    public static JObject Fail(string message) => new() { ["success"] = false, ["message"] = message };

    static JObject Result(bool success, string message) => new() { ["success"] = success, ["message"] = message };

    public JToken Answer(Params p)
    {
        lock (gate)
        {
            try
            {
                var action = p.Need("action");
                return action switch
                {
                    "getLastUpdates" => site["lastUpdates"],
                    "getLanguages" => site["languages"],
                    "getCountries" => new JArray(site["countries"]!.Select(c => new JObject
                        { ["country"] = c["country"], ["code"] = c["code"], ["language"] = c["language"], ["area"] = c["area"] })),
                    "getLabels" => GetLabels(p),
                    "getAutocompleteTree" => GetTree(p),
                    "getAutocompleteList" => GetProductList(p),
                    "getProduct" => GetProduct(p),
                    "getRoles" => GetRoles(p),
                    "getHTMLManuals20" or "getHTMLManuals" => GetManuals(p),
                    "getDigitalAcademyList" => GetDaList(p),
                    "getDigitalAcademyPost" => GetDaPost(p),
                    "getCarousel" => GetSlides(p, "carousel"),
                    "getStartingTour" => GetSlides(p, "tour"),
                    "getUCList" => GetUcList(p),
                    "getUCPreferences" => GetUcPreferences(p),
                    "translateQRCode" => TranslateQr(p),
                    "login" => Login(p),
                    "signIn" => SignIn(p),
                    "recoverPassword" => RecoverPassword(p),
                    "changePassword" => ChangePassword(p),
                    "changeEmail" => ChangeEmail(p),
                    "changeRole" => ChangeRole(p),
                    "sendFeedback" => SendFeedback(p),
                    "sendFirebaseToken" => SendToken(p),
                    "log" => Log(p),
                    _ => throw new ApiError("Unknown action: " + action),
                };
            }
            catch (ApiError e)
            {
                return Fail(e.Message);
            }
        }
    }

    // ---- helpers ---------------------------------------------------------------------------

    /// <summary>The `lang` parameter (required) as a language of the data set; others fall back to en.</summary>
    string Lang(Params p) => KnownLang(p.Need("lang"));

    string KnownLang(string lang) => lang != null && labels[lang.ToLowerInvariant()] != null ? lang.ToLowerInvariant() : "en";

    /// <summary>A localized text: {"en":..,"it":..} picks lang (else en); a plain value stays.</summary>
    static string T(JToken t, string lang) => t switch
    {
        null or { Type: JTokenType.Null } => null,
        JObject o => (string)(o[lang] ?? o["en"]),
        _ => (string)t,
    };

    /// <summary>A data path ("/files/x.png") as a URL of this server; empty and null stay.</summary>
    string U(JToken path)
    {
        var s = (string)path;
        return s != null && s.StartsWith('/') ? Base + s : s;
    }

    /// <summary>The size in bytes of a served file, else the data's size.</summary>
    string Size(string path, JToken fallback = null)
    {
        var full = path != null && path.StartsWith("/files/") ? Path.Combine(Dir, path[1..]) : null;
        return full != null && File.Exists(full) ? new FileInfo(full).Length.ToString() : (string)fallback ?? "0";
    }

    string Msg(string lang, string key, object vals = null)
    {
        var text = (string)labels[lang]!["messages"]![key] ?? key;
        return vals == null ? text : Fill(text, JObject.FromObject(vals));
    }

    static string Fill(string template, JObject vals) =>
        Regex.Replace(template, @"\{(\w+)\}", m => (string)vals[m.Groups[1].Value] ?? m.Value);

    JObject Country(Params p)
    {
        var code = p.Need("country");
        return site["countries"]!.Children<JObject>().FirstOrDefault(c =>
            string.Equals((string)c["code"], code, StringComparison.OrdinalIgnoreCase));
    }

    IEnumerable<JObject> Products => catalog["products"]!.Children<JObject>();

    JObject FindProduct(string pn) => Products.FirstOrDefault(x =>
        string.Equals((string)x["partNumber"], pn, StringComparison.OrdinalIgnoreCase));

    JObject Preview(int id) => academy["previews"]!.Children<JObject>().First(x => (int)x["id"] == id);

    string RoleName(string id, string lang) => T(roles.FirstOrDefault(r => (string)r["id"] == id)?["name"], lang);

    JArray IdLabels(IEnumerable<JToken> items, string lang, string labelKey = "label") =>
        new(items.Select(x => new JObject { ["id"] = x["id"], ["label"] = T(x[labelKey], lang) }));

    void Append(string file, JObject line)
    {
        line.AddFirst(new JProperty("time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
        File.AppendAllText(Path.Combine(Dir, file), line.ToString(Formatting.None) + "\n");
    }

    // ---- labels, tree, products ------------------------------------------------------------

    JToken GetLabels(Params p)
    {
        var type = p.Need("type");
        var country = Country(p);
        var set = labels[Lang(p)]!;
        if (type == "app")
            return set["app"];
        if (type != "support")
            throw new ApiError("Unknown label type: " + type);
        if (country == null)
            throw new ApiError("Unknown country: " + p["country"]);
        var values = (JObject)country.DeepClone();
        values["country"] = T(country["label"], Lang(p));
        var answer = new JObject();
        foreach (var group in ((JObject)set["support"]!).Properties())
            answer[group.Name] = new JObject
            {
                ["label"] = group.Value["label"],
                ["body"] = Fill((string)group.Value["body"], values),
                ["_APP_COUNTRY"] = values["country"],
            };
        return answer;
    }

    /// <summary>
    /// Children at `level` of the last id of `inputMenu`, which must be the chain of ancestors
    /// from level 1 down (without level 2 when jumpL3=1, allowed only below a jumpL3 node).
    /// </summary>
    JToken GetTree(Params p)
    {
        Country(p);
        var lang = Lang(p);
        if (!int.TryParse(p.Need("level"), out var level) || level < 1 || level > 4)
            throw new ApiError("Bad parameter: level");
        var jump = p["jumpL3"] is "1" or "true";
        var nodes = catalog["tree"]!.Children<JObject>().ToList();
        string parent = null;
        if (level > 1)
        {
            var chain = p.Need("inputMenu").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            var ok = chain.Length == (jump ? level - 2 : level - 1);
            for (var i = 0; ok && i < chain.Length; i++)
            {
                var node = nodes.FirstOrDefault(n => (string)n["id"] == chain[i]);
                ok = node != null && (string)node["parent"] == (i == 0 ? null : chain[i - 1])
                     && (i > 0 || !jump || (bool?)node["jumpL3"] == true);
            }
            if (!ok)
                return new JArray();
            parent = chain[^1];
        }
        return new JArray(nodes.Where(n => (int)n["level"] == level && (string)n["parent"] == parent).Select(n =>
        {
            var src = level == 4 ? FindProduct((string)n["id"]) ?? n : n;
            return new JObject
            {
                ["id"] = n["id"],
                ["slug"] = src["slug"],
                ["name"] = T(src["name"], lang),
                ["image"] = U(src["image"]),
                ["jumpL3"] = (bool?)n["jumpL3"] ?? false,
            };
        }));
    }

    JToken GetProductList(Params p)
    {
        Country(p);
        var lang = Lang(p);
        return new JArray(Products.Select(x => new JObject { ["partNumber"] = x["partNumber"], ["name"] = T(x["name"], lang) }));
    }

    JToken GetProduct(Params p)
    {
        var pn = p.Need("pn");
        Country(p);
        var lang = Lang(p);
        var product = FindProduct(pn) ?? throw new ApiError("Unknown part number: " + pn);
        var id = (string)product["partNumber"];
        return new JObject
        {
            ["main"] = new JObject
            {
                ["partnumber"] = id,
                ["product_name"] = T(product["name"], lang),
                ["slug"] = product["slug"],
                ["body"] = T(product["body"], lang),
                ["image"] = U(product["image"]),
            },
            ["features"] = new JArray(product["features"]!.Select(f => new JObject
                { ["partnumber"] = id, ["feature"] = T(f["feature"], lang), ["value"] = T(f["value"], lang) })),
            ["documentation"] = new JArray(product["documentation"]!.Select(d => new JObject
            {
                ["documentID"] = d["documentID"],
                ["title"] = T(d["title"], lang),
                ["categories"] = d["categories"],
                ["files"] = new JArray(d["files"]!.Select(f => new JObject
                {
                    ["doc_id"] = f["doc_id"],
                    ["release_date"] = f["release_date"],
                    ["languages"] = f["languages"],
                    ["size"] = Size((string)f["link"], f["size"]),
                    ["link"] = U(f["link"]),
                })),
            })),
            ["schemes"] = new JArray(product["schemes"]!.Select(s => new JObject
            {
                ["id"] = s["id"],
                ["title"] = T(s["title"], lang),
                ["thumb"] = U(s["thumb"]),
                ["preview"] = U(s["preview"]),
                ["versions"] = new JArray(s["versions"]!.Select(v => new JObject
                {
                    ["orig_name"] = v["orig_name"],
                    ["created"] = v["created"],
                    ["extension"] = v["extension"],
                    ["size"] = Size((string)v["url"], v["size"]),
                    ["url"] = U(v["url"]),
                })),
            })),
            ["badges"] = new JArray(product["badges"]!.Select(b => new JObject { ["image"] = U(b["image"]), ["link"] = U(b["link"]) })),
        };
    }

    // ---- manuals, Digital Academy, carousel, Update Center, QR codes ----------------------------

    /// <summary>One HTML manual: its zip is files/<name>, the unzipped Default.htm files/<name without .zip>/.</summary>
    JObject Manual(JToken m, string lang)
    {
        var name = (string)m["name"];
        return new JObject
        {
            ["doc_id"] = m["doc_id"],
            ["type"] = "zip",
            ["size"] = Size("/files/" + name),
            ["resource"] = U("/files/" + Path.GetFileNameWithoutExtension(name) + "/Default.htm"),
            ["download"] = U("/files/" + name),
            ["release_date"] = m["release_date"],
            ["lang"] = m["lang"],
            ["name"] = name,
            ["title"] = T(m["title"], lang),
            ["families"] = m["families"],
        };
    }

    JToken GetManuals(Params p)
    {
        Country(p);
        var lang = Lang(p);
        return new JObject
        {
            ["manuals"] = new JArray(manuals["manuals"]!.Select(m => Manual(m, lang))),
            ["families"] = IdLabels(manuals["families"]!, lang),
            ["languages"] = IdLabels(manuals["languages"]!, lang),
        };
    }

    JObject DaPreview(JToken pv, string lang) => new()
    {
        ["id"] = pv["id"],
        ["date"] = pv["date"],
        ["time"] = pv["time"],
        ["category"] = T(academy["category"]!.FirstOrDefault(c => (string)c["id"] == (string)pv["category_id"])?["label"], lang),
        ["category_id"] = pv["category_id"],
        ["image"] = U(pv["image"]),
        ["rolesAllowed"] = pv["rolesAllowed"],
        ["applicationsAllowed"] = pv["applicationsAllowed"],
        ["localize"] = new JArray(pv["localize"]!.Select(l => new JObject
        {
            ["id"] = l["id"],
            ["fk_container_id"] = ((int)pv["id"]).ToString(),
            ["lang"] = l["lang"],
            ["title"] = l["title"],
            ["slug"] = l["slug"],
            ["body"] = l["body"],
            ["active"] = l["active"],
            ["meta_description"] = l["meta_description"],
        })),
    };

    JToken GetDaList(Params p)
    {
        Country(p);
        var lang = Lang(p);
        var pn = p["pn"];
        if (pn != null && FindProduct(pn) == null)
            throw new ApiError("Unknown part number: " + pn);
        var previews = academy["previews"]!.Where(pv => pn == null || pv["partNumbers"]!.Values<string>()
            .Contains(pn, StringComparer.OrdinalIgnoreCase));
        var answer = new JObject { ["previews"] = new JArray(previews.Select(pv => DaPreview(pv, lang))) };
        if (pn == null)
        {
            answer["role"] = IdLabels(roles, lang, "name");
            answer["application"] = IdLabels(academy["application"]!, lang);
            answer["category"] = IdLabels(academy["category"]!, lang);
        }
        return answer;
    }

    JToken GetDaPost(Params p)
    {
        var id = p.Need("id").Split('_')[0];
        var row = academy["previews"]!.SelectMany(pv => pv["localize"]!).FirstOrDefault(l => (string)l["id"] == id)
                  ?? throw new ApiError("Unknown Digital Academy content: " + id);
        return new JObject { ["content_type"] = row["content_type"], ["content_url"] = U(row["content_url"]) };
    }

    JToken GetSlides(Params p, string kind)
    {
        Country(p);
        var lang = Lang(p);
        return new JArray((site[kind]![lang] ?? site[kind]!["en"])!.Select(s => new JObject
        {
            ["link"] = U(s["link"]),
            ["versions"] = new JObject { ["mobilePortrait"] = U(s["mobilePortrait"]), ["tabletPortrait"] = U(s["tabletPortrait"]) },
        }));
    }

    JToken GetUcList(Params p)
    {
        Country(p);
        var lang = Lang(p);
        var documents = Products.SelectMany(x => x["documentation"]!).ToList();
        return new JObject
        {
            ["docs"] = new JArray(uc["docs"]!.Select(u =>
            {
                var d = documents.First(x => (string)x["documentID"] == (string)u["documentID"]);
                return new JObject
                {
                    ["documentID"] = d["documentID"],
                    ["title"] = T(d["title"], lang),
                    ["categories"] = d["categories"],
                    ["badgeUrl"] = U(u["badgeUrl"]),
                    ["languages"] = new JArray(d["files"]!.Select(f => new JObject
                    {
                        ["id"] = f["doc_id"],
                        ["doc_id"] = d["documentID"],
                        ["release_date"] = f["release_date"],
                        ["languages"] = f["languages"],
                        ["size"] = Size((string)f["link"], f["size"]),
                        ["link"] = U(f["link"]),
                    })),
                };
            })),
            ["prod"] = new JArray(uc["prod"]!.Select(u =>
            {
                var x = FindProduct((string)u["partNumber"])!;
                return new JObject
                {
                    ["partNumber"] = x["partNumber"], ["name"] = T(x["name"], lang), ["image"] = U(x["image"]), ["badgeUrl"] = U(u["badgeUrl"]),
                };
            })),
            ["software"] = new JArray(uc["software"]!.Select(s => new JObject
            {
                ["softwareID"] = s["softwareID"],
                ["title"] = T(s["title"], lang),
                ["badgeUrl"] = U(s["badgeUrl"]),
                ["releases"] = s["releases"],
            })),
            ["digitalacademy"] = new JArray(uc["digitalacademy"]!.Select(u =>
            {
                var pv = DaPreview(Preview((int)u["id"]), lang);
                pv["partNumber"] = u["partNumber"];
                pv["badgeUrl"] = U(u["badgeUrl"]);
                return pv;
            })),
            ["ihub"] = new JArray(uc["ihub"]!.Select(h => new JObject
            {
                ["image"] = U(h["image"]),
                ["badgeUrl"] = U(h["badgeUrl"]),
                ["desc"] = (string)(h["localize"]!.FirstOrDefault(l => (string)l["lang"] == lang.ToUpperInvariant())
                                    ?? h["localize"]!.First())["descrizione"],
                ["localize"] = h["localize"],
            })),
        };
    }

    JToken GetUcPreferences(Params p)
    {
        var email = p.Need("email");
        var country = Country(p);
        var lang = Lang(p);
        var account = ByEmail(LoadAccounts(), email);
        string H(string s) => System.Net.WebUtility.HtmlEncode(s);
        var items = string.Concat(new[] { "uc_docs", "uc_prod", "uc_sw", "uc_da", "uc_ihub" }.Select(k =>
            $"<li><label><input type=\"checkbox\" name=\"{k}\" checked> {H(Msg(lang, k))}</label></li>"));
        var who = account == null ? "" : $"<p>{H((string)account["fname"] + " " + (string)account["lname"])}</p>";
        var body = $"<html lang=\"{lang}\"><head><meta charset=\"utf-8\"><title>{H(Msg(lang, "uc_title"))}</title></head><body>" +
                   $"<h1>{H(Msg(lang, "uc_title"))}</h1>{who}<p>{H(Msg(lang, "uc_intro", new { email }))}</p>" +
                   $"<p>{H(T(country?["label"], lang) ?? p["country"])}</p><form><ul>{items}</ul>" +
                   $"<button type=\"submit\">{H(Msg(lang, "uc_save"))}</button></form></body></html>";
        return new JObject { ["body"] = body };
    }

    /// <summary>
    /// A pdf code answers the file for device_lang, else lang, else EN; an html code answers its
    /// manuals, only those in device_lang when device_lang is given and some match.
    /// </summary>
    JToken TranslateQr(Params p)
    {
        var code = p.Need("code");
        Country(p);
        var lang = Lang(p);
        var device = p["device_lang"]?.ToUpperInvariant();
        var qr = site["qrcodes"]!.FirstOrDefault(q => string.Equals((string)q["code"], code, StringComparison.OrdinalIgnoreCase));
        switch ((string)qr?["type"])
        {
            case "pdf":
                var files = (JObject)qr["resource"]!;
                var file = files[device ?? ""] ?? files[lang.ToUpperInvariant()] ?? files["EN"] ?? files.Properties().First().Value;
                return new JObject { ["type"] = "pdf", ["resource"] = U(file) };
            case "product":
                return new JObject { ["type"] = "product", ["resource"] = qr["resource"] };
            case "html":
                var items = qr["resource"]!.Select(id => manuals["manuals"]!.First(m => (string)m["doc_id"] == (string)id)).ToList();
                if (device != null && items.Any(m => (string)m["lang"] == device))
                    items = items.Where(m => (string)m["lang"] == device).ToList();
                return new JObject
                {
                    ["type"] = "html",
                    ["resource"] = new JArray(items.Select(m =>
                    {
                        var o = Manual(m, lang);
                        o.Remove("title");
                        o.Remove("families");
                        return o;
                    })),
                };
            default:
                return new JObject { ["type"] = "" };
        }
    }

    // ---- accounts --------------------------------------------------------------------------

    string AccountsFile => Path.Combine(Dir, "accounts.json");

    JArray LoadAccounts()
    {
        if (!File.Exists(AccountsFile))
            File.Copy(Path.Combine(Dir, "accounts.seed.json"), AccountsFile);
        return JArray.Parse(File.ReadAllText(AccountsFile));
    }

    void SaveAccounts(JArray accounts)
    {
        File.WriteAllText(AccountsFile + ".tmp", accounts.ToString(Formatting.Indented));
        File.Move(AccountsFile + ".tmp", AccountsFile, true);
    }

    static JObject ByEmail(JArray accounts, string email) => accounts.Children<JObject>().FirstOrDefault(a =>
        string.Equals((string)a["email"], email.Trim(), StringComparison.OrdinalIgnoreCase));

    static JObject ById(JArray accounts, string id) => accounts.Children<JObject>().FirstOrDefault(a => (string)a["id"] == id);

    static bool ValidEmail(string s) => Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>The user as login answers it: roles are the active ones, permissions what they grant.</summary>
    JObject UserBody(JObject account)
    {
        var active = account["roles"]!.Where(r => (string)r["status"] == "active").Select(r => (string)r["id"]).ToList();
        var grants = roles.Where(r => active.Contains((string)r["id"])).Select(r => r["grants"]!).ToList();
        JArray Granted(string key) => new(grants.SelectMany(g => g[key]!.Values<string>()).Distinct());
        return new JObject
        {
            ["id"] = account["id"],
            ["name"] = $"{account["fname"]} {account["lname"]}".Trim(),
            ["company"] = account["company"],
            ["roles"] = new JArray(active),
            ["permissions"] = new JObject { ["docs"] = Granted("docs"), ["digitalacademy"] = Granted("digitalacademy") },
        };
    }

    JToken Login(Params p)
    {
        var username = p.Need("username");
        var password = p.Need("password");
        var lang = KnownLang(p["lang"]);
        var accounts = LoadAccounts();
        var account = ByEmail(accounts, username);
        if (account == null || (string)account["password"] != password)
            return new JObject { ["login"] = false, ["message"] = Msg(lang, "login_wrong") };
        if (p["token"] != null)
        {
            account["token"] = p["token"];
            SaveAccounts(accounts);
        }
        return new JObject { ["login"] = true, ["message"] = "", ["body"] = UserBody(account) };
    }

    JToken SignIn(Params p)
    {
        var fname = p.Need("fname");
        var lname = p.Need("lname");
        var email = p.Need("username");
        var password = p.Need("password");
        var lang = KnownLang(p["lang"]);
        var accounts = LoadAccounts();
        string refusal = !ValidEmail(email) ? "email_invalid"
            : password.Length < 6 ? "password_short"
            : p["privacy"] is not ("1" or "true") ? "privacy_required"
            : ByEmail(accounts, email) != null ? "email_taken"
            : null;
        if (refusal != null)
            return new JObject { ["signin"] = false, ["message"] = Msg(lang, refusal) };
        var requested = (p["permission"] ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
            .Where(id => roles.Any(r => (string)r["id"] == id)).Distinct();
        var account = new JObject
        {
            ["id"] = accounts.Select(a => (int)a["id"]).DefaultIfEmpty(0).Max() + 1,
            ["email"] = email, ["password"] = password, ["fname"] = fname, ["lname"] = lname,
            ["company"] = p["company"] ?? "", ["city"] = p["city"] ?? "", ["cap"] = p["cap"] ?? "", ["prov"] = p["prov"] ?? "",
            ["tel"] = p["tel"] ?? "", ["notes"] = p["notes"] ?? "", ["newsletter"] = p["newsletter"] is "1" or "true",
            ["country"] = p["country"] ?? "", ["lang"] = lang, ["token"] = p["token"] ?? "",
            ["roles"] = new JArray(requested.Select(id => new JObject { ["id"] = id, ["status"] = "request" })),
        };
        accounts.Add(account);
        SaveAccounts(accounts);
        return new JObject { ["signin"] = true, ["message"] = Msg(lang, "signin_ok"), ["body"] = UserBody(account) };
    }

    JToken RecoverPassword(Params p)
    {
        var email = p.Need("email");
        var lang = KnownLang(p["lang"]);
        return ByEmail(LoadAccounts(), email) != null
            ? Result(true, Msg(lang, "recover_ok", new { email }))
            : Result(false, Msg(lang, "recover_unknown"));
    }

    JToken ChangePassword(Params p)
    {
        var id = p.Need("user_id");
        var old = p.Need("oldp");
        var fresh = p.Need("nupsw");
        var lang = KnownLang(p["lang"]);
        var accounts = LoadAccounts();
        var account = ById(accounts, id);
        if (account == null) return Result(false, Msg(lang, "user_unknown"));
        if ((string)account["password"] != old) return Result(false, Msg(lang, "old_wrong"));
        if (fresh.Length < 6) return Result(false, Msg(lang, "password_short"));
        account["password"] = fresh;
        SaveAccounts(accounts);
        return Result(true, Msg(lang, "password_changed"));
    }

    JToken ChangeEmail(Params p)
    {
        var id = p.Need("user_id");
        var email = p.Need("email");
        var lang = KnownLang(p["lang"]);
        var accounts = LoadAccounts();
        var account = ById(accounts, id);
        if (account == null) return Result(false, Msg(lang, "user_unknown"));
        if (!ValidEmail(email)) return Result(false, Msg(lang, "email_invalid"));
        var owner = ByEmail(accounts, email);
        if (owner != null && owner != account) return Result(false, Msg(lang, "email_taken"));
        account["email"] = email;
        SaveAccounts(accounts);
        return Result(true, Msg(lang, "email_changed"));
    }

    JToken ChangeRole(Params p)
    {
        var id = p.Need("user_id");
        var roleId = p.Need("fk_role_id");
        var lang = KnownLang(p["lang"]);
        var accounts = LoadAccounts();
        var account = ById(accounts, id);
        if (account == null) return Result(false, Msg(lang, "user_unknown"));
        if (!roles.Any(r => (string)r["id"] == roleId)) return Result(false, Msg(lang, "role_unknown"));
        var userRoles = (JArray)account["roles"]!;
        var entry = userRoles.Children<JObject>().FirstOrDefault(r => (string)r["id"] == roleId);
        if (entry == null)
            userRoles.Add(new JObject { ["id"] = roleId, ["status"] = "request" });
        else
            entry["status"] = "request";
        SaveAccounts(accounts);
        return Result(true, Msg(lang, "role_requested"));
    }

    JToken GetRoles(Params p)
    {
        Country(p);
        var lang = Lang(p);
        var answer = new JObject
        {
            ["roles"] = new JArray(roles.Select(r => new JObject { ["id"] = r["id"], ["name"] = T(r["name"], lang) })),
        };
        if (p["user_id"] is { } userId)
        {
            var account = ById(LoadAccounts(), userId) ?? throw new ApiError("Unknown user: " + userId);
            answer["user_roles"] = new JArray(account["roles"]!.Select(r => new JObject
                { ["id"] = r["id"], ["name"] = RoleName((string)r["id"], lang), ["status"] = r["status"] }));
        }
        return answer;
    }

    // ---- feedback, tokens, log ---------------------------------------------------------------

    JToken SendFeedback(Params p)
    {
        var type = p.Need("feedback_type");
        var message = p.Need("message");
        var lang = KnownLang(p["lang"]);
        if (type is not ("bug" or "improvement"))
            return Result(false, Msg(lang, "feedback_type"));
        var line = new JObject { ["feedback_type"] = type, ["message"] = message };
        foreach (var key in new[] { "email", "manufacturer", "device", "platform", "version", "screenWidth", "screenHeight", "country", "lang" })
            line[key] = p[key];
        Append("feedback.jsonl", line);
        return Result(true, Msg(lang, "feedback_ok"));
    }

    JToken SendToken(Params p)
    {
        Append("tokens.jsonl", new JObject { ["token"] = p.Need("token"), ["oldToken"] = p["oldToken"] });
        return new JObject { ["success"] = true };
    }

    static readonly string[] LogTypes = { "partnumber", "document", "manual", "dacontent" };

    JToken Log(Params p)
    {
        var type = p.Need("element_type");
        var element = p.Need("element");
        if (!LogTypes.Contains(type))
            throw new ApiError("Unknown element_type: " + type);
        Append("log.jsonl", new JObject
        {
            ["user_id"] = p["user_id"] ?? "", ["country"] = p["country"], ["lang"] = p["lang"],
            ["element_type"] = type, ["element"] = element,
        });
        return new JObject { ["success"] = true };
    }
}
