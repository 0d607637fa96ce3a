/*
 * Fetches data from a web API over one shared HttpClient and mirrors it into the local store
 * behind HomePage.dataAccess. Get and Post build the address with Endpoint, throw on a non-success
 * status and parse the body as JSON. The public methods then read keys from the answer, delete the
 * rows they replace and save the new ones, each only after its fetch has returned, so a failed
 * fetch keeps the old rows; SaveTreeLevel alone clears its level on failure. Account and report
 * actions pass their outcome to a callback instead of storing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dalvato.env;
using Dalvato.Page;
using Dalvato.Renderer;
using Dalvato.renrelor;
using Dalvato.renrelor.web;
using LocalDataAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Dalvato.request
{
    /// <summary>
    /// The client of the web API at WebEnvironment.URL plus MAIN_URI. Each data method fetches one
    /// action, replaces what it fetched in HomePage.dataAccess and, when showProgress is true, shows
    /// its step on the loading page. Start-up and data methods throw on a transport, HTTP or parse
    /// failure; the ones whose callers cannot catch swallow it.
    /// </summary>
    public static class Request
    {
        /// <summary>
        /// One HttpClient serves every request for the app's lifetime. No timeout or headers are
        /// set here, so the library defaults apply.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Read on every access, so each call uses whatever instance HomePage.dataAccess holds at
        /// that moment; if it is null, the first store call throws NullReferenceException.
        /// </summary>
        private static DataAccess Data => HomePage.dataAccess;

        #region transport
        private static string Endpoint(string action)
        {
            // Only the action value is escaped. For an action "a b" the address ends with "?" +
            // WebEnvironment.action + "=a%20b", and further parameters are appended with "&".
            return WebEnvironment.URL + WebEnvironment.MAIN_URI + "?" + WebEnvironment.action + "=" + Uri.EscapeDataString(action);
        }

        private static async Task<JToken> Get(string action, params (string name, string value)[] parameters)
        {
            string url = Endpoint(action);
            // Parameters whose value is null are left out of the query. TranslateQRCode relies on
            // this: it passes a null deviceLang, which is simply not sent.
            foreach (var (name, value) in parameters.Where(p => p.value != null))
            {
                // Names go in unescaped; only values are passed through EscapeDataString.
                url += "&" + name + "=" + Uri.EscapeDataString(value);
            }
            using (HttpResponseMessage response = await client.GetAsync(url))
            {
                // A non-2xx status throws HttpRequestException, so the caller never sees an error
                // body from the server.
                response.EnsureSuccessStatusCode();
                // A body that is not JSON throws here. The result may be an object or an array,
                // and each caller reads whichever shape it expects.
                return JToken.Parse(await response.Content.ReadAsStringAsync());
            }
        }

        private static async Task<JToken> Post(string action, params (string name, string value)[] parameters)
        {
            // Unlike Get, a null value is sent as an empty field instead of being dropped. Login
            // with a null token therefore still posts the token name with an empty value.
            var form = new FormUrlEncodedContent(parameters.Select(p => new KeyValuePair<string, string>(p.name, p.value ?? "")));
            using (HttpResponseMessage response = await client.PostAsync(Endpoint(action), form))
            {
                response.EnsureSuccessStatusCode();
                return JToken.Parse(await response.Content.ReadAsStringAsync());
            }
        }

        private static (string, string)[] CountryParameters(Country c)
        {
            // The country code and language pair that nearly every action sends first.
            return new[] { (WebEnvironment.country, c.Code), (WebEnvironment.language, c.Language) };
        }

        private static void ShowStep(bool showProgress, string step)
        {
            // A no-op when progress is off or no loading page exists, so the data methods can also
            // run outside the start-up screen.
            if (showProgress && App.loadingPage != null)
            {
                App.loadingPage.replaceDownloadDesc(step);
            }
        }

        private static IEnumerable<T> Items<T>(JToken array)
        {
            // A missing key, a JSON null or an object all give an empty sequence rather than a
            // throw, so an absent section saves nothing. An array whose elements do not fit T
            // still throws from ToObject.
            return array == null || array.Type != JTokenType.Array ? Enumerable.Empty<T>() : array.ToObject<List<T>>();
        }

        /// <summary>
        /// Reads the "success"/"message" answer of the profile actions and hands it to the callback.
        /// </summary>
        private static void Answer(JToken json, Action<bool, string> callback)
        {
            // A missing success flag counts as false, and a missing message becomes an empty
            // string, so the callback never receives null.
            callback((bool?)json["success"] ?? false, (string)json[WebEnvironment.message] ?? "");
        }

        /// <summary>
        /// Stores the user a login or sign-in answer carries.
        /// </summary>
        private static void StoreUser(JToken body, string email)
        {
            // The user's fields go into the in-memory Application properties. The email stored is
            // the name typed at login or sign-in, not a value taken from the answer.
            User user = body.ToObject<User>();
            var properties = Application.Current.Properties;
            properties["user_id"] = user.Id.ToString();
            properties["name"] = user.Name;
            properties["email"] = email;
            properties["company"] = user.Company;
            // Roles are kept as JSON text. When the answer has no permissions, an empty Permission
            // is serialized, so the key is always written.
            properties["roles"] = JsonConvert.SerializeObject(user.Permissions ?? new Permission());
        }
        #endregion

        #region start-up
        public static async Task SaveLastUpdates()
        {
            JToken json = await Get(WebEnvironment.getLastUpdates);
            // The fetch comes first, so a failed request throws before the stored row is removed.
            Data.DeleteAllLastUpdates();
            Data.SaveLastUpdates(json.ToObject<LastUpdates>());
        }

        public static async Task SaveLanguageCountryAsync(bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_LANG_AND_COUNTRIES);
            // Both lists are fetched before anything is saved, so a failure in either leaves the
            // store untouched.
            JToken languages = await Get(WebEnvironment.getLanguages);
            JToken countries = await Get(WebEnvironment.getCountries);
            foreach (Language language in Items<Language>(languages))
            {
                // Only codes and names not already stored are added. Existing languages and
                // countries are never updated or removed here.
                if (!Data.GetLanguageByCode(language.Code).Any()) Data.SaveLanguage(language);
            }
            foreach (Country country in Items<Country>(countries))
            {
                if (!Data.GetCountryByName(country.Name).Any()) Data.SaveCountry(country);
            }
        }

        public static async Task LabelPage(Country c, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_LABELS);
            // Append returns a sequence, and ToArray turns it back into the params array that Get
            // takes; the type parameter selects the app labels.
            JToken json = await Get(WebEnvironment.getLabels, CountryParameters(c).Append((WebEnvironment.type, WebEnvironment.getAppsLabel)).ToArray());
            string lang = c.Language;
            // Each group is stamped with the country's language before it is saved, because the
            // delete beside it is scoped to that language.
            SaveLabels<MenuLabels>(json[WebEnvironment.menu], Data.DeleteMenuLabelsFromLanguage, l => { l.Language = lang; Data.SaveMenuLabel(l); }, lang);
            SaveLabels<CountryPageLabels>(json[WebEnvironment.couPage], Data.DeleteCountryPageLabelsFromLanguage, l => { l.Language = lang; Data.SaveCountryPageLabel(l); }, lang);
            SaveLabels<ProductPageLabels>(json[WebEnvironment.prodPage], Data.DeleteProductPageLabelsFromLanguage, l => { l.Language = lang; Data.SaveProductPageLabel(l); }, lang);
            SaveLabels<DownloadPageLabels>(json[WebEnvironment.dwlPage], Data.DeleteDownloadPageLabelsFromLanguage, l => { l.Language = lang; Data.SaveDownloadPageLabel(l); }, lang);
            SaveLabels<LoginLabels>(json[WebEnvironment.login], Data.DeleteLoginLabelsFromLanguage, l => { l.Language = lang; Data.SaveLoginLabel(l); }, lang);
            SaveLabels<RecPassLabels>(json[WebEnvironment.passRec], Data.DeleteRecPassLabelsFromLanguage, l => { l.Language = lang; Data.SaveRecPassLabel(l); }, lang);
            SaveLabels<SignInLabels>(json[WebEnvironment.signin], Data.DeleteSignInLabelsFromLanguage, l => { l.Language = lang; Data.SaveSignInLabel(l); }, lang);
            SaveLabels<ProfileLabels>(json[WebEnvironment.profile], Data.DeleteProfileLabelsFromLanguage, l => { l.Language = lang; Data.SaveProfileLabel(l); }, lang);
            SaveLabels<PrivacyLabels>(json[WebEnvironment.privacy], Data.DeletePrivacyLabelsFromLanguage, l => { l.Language = lang; Data.SavePrivacyLabel(l); }, lang);
            SaveLabels<FeedbackLabels>(json[WebEnvironment.feedback], Data.DeleteFeedbackLabelsFromLanguage, l => { l.Language = lang; Data.SaveFeedbackLabel(l); }, lang);
            SaveLabels<TourLabels>(json[WebEnvironment.tour], Data.DeleteTourLabelsFromLanguage, l => { l.Language = lang; Data.SaveTourLabels(l); }, lang);
            SaveLabels<UCLabels>(json[WebEnvironment.updatecenter], Data.DeleteUCLabelsFromLanguage, l => { l.Language = lang; Data.SaveUCLabels(l); }, lang);
        }

        /// <summary>
        /// Replaces one language's labels of one kind. A group missing from the answer is skipped,
        /// so that language's labels from the previous download stay in place.
        /// </summary>
        private static void SaveLabels<T>(JToken group, Func<string, bool> delete, Action<T> save, string lang)
        {
            if (group == null) return;
            // The bool returned by the delete is not checked.
            delete(lang);
            save(group.ToObject<T>());
        }

        public static async Task GetLabelSupport(Country c, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_SUPPORTS);
            // The same action as LabelPage, with the type parameter set to the support labels
            // instead.
            JToken json = await Get(WebEnvironment.getLabels, CountryParameters(c).Append((WebEnvironment.type, WebEnvironment.getSupportLabel)).ToArray());
            // If tech or comm is missing, ToObject is called on null and throws before the delete,
            // so the old support row survives.
            SuppLabels tech = json[WebEnvironment.tech].ToObject<SuppLabels>();
            SuppLabels comm = json[WebEnvironment.comm].ToObject<SuppLabels>();
            Data.DeleteSupportPageLabelsFromLanguage(c.Language);
            Data.SaveSupportPageLabel(new SupportPageLabels
            {
                LabelTech = tech.Label,
                BodyTech = tech.Body,
                LabelComm = comm.Label,
                BodyComm = comm.Body,
                Language = c.Language
            });
        }

        public static async Task GetRoles(Country c, string userId, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_ROLES);
            // With a null userId the parameter is left out of the query by Get, and the request
            // asks only for the general roles.
            JToken json = await Get(WebEnvironment.getRoles, CountryParameters(c).Append((WebEnvironment.userId, userId)).ToArray());
            Data.DeleteAllRoles();
            // The general roles are always replaced in full; a missing "roles" key leaves the
            // table empty.
            foreach (Role role in Items<Role>(json["roles"])) Data.SaveRole(role);
            // The user's own roles are only replaced when a user is given. A logged-out refresh
            // keeps the previous user's rows.
            if (userId != null)
            {
                Data.DeleteAllUserRoles();
                foreach (UserRole role in Items<UserRole>(json["user_roles"])) Data.SaveUserRole(role);
            }
        }
        #endregion

        #region product tree
        /// <summary>
        /// Unlike the deeper levels, a failure here is not caught and reaches the caller.
        /// </summary>
        public static async Task GetTreeL1(Country c, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_TREE_L1);
            IEnumerable<Tree> trees = await FetchTree(c, 1, false);
            // Uses DeleteAllTrees rather than the per-level delete that SaveTreeLevel uses.
            Data.DeleteAllTrees();
            foreach (Tree tree in trees) Data.SaveTree(tree);
        }

        public static async Task GetTreeL2(Country c, string l1, bool showProgress)
        {
            await SaveTreeLevel(c, 2, false, l1);
        }

        public static async Task GetTreeL3(Country c, string l1, string l2, bool showProgress)
        {
            await SaveTreeLevel(c, 3, false, l1, l2);
        }

        /// <summary>
        /// With jump set, only l1 is sent and the server is asked for level 3 directly, which skips
        /// level 2.
        /// </summary>
        public static async Task GetTreeL3Jump(Country c, string l1, bool showProgress)
        {
            await SaveTreeLevel(c, 3, true, l1);
        }

        /// <summary>
        /// Below a level-1 node that jumps to level 3 there is no level-2 id.
        /// </summary>
        public static async Task GetTreeL4(Country c, string l1, string l2, string l3, bool showProgress)
        {
            // An empty l2 turns on the jump flag, and FetchTree then drops it from the ancestors.
            // For example, l1 "A", l2 "" and l3 "C" send inputMenu "A,C" with jumpL3=1.
            await SaveTreeLevel(c, 4, string.IsNullOrEmpty(l2), l1, l2, l3);
        }

        /// <summary>
        /// Its callers are async void without a catch, so a failure is swallowed here. The stored
        /// rows of the level belong to the parent fetched last, so a failure leaves the level empty.
        /// </summary>
        private static async Task SaveTreeLevel(Country c, int level, bool jump, params string[] ancestors)
        {
            try
            {
                IEnumerable<Tree> trees = await FetchTree(c, level, jump, ancestors);
                // The delete runs only after the fetch has succeeded, so on success the old rows
                // are replaced at once.
                Data.DeleteTreeFromLevel(level);
                foreach (Tree tree in trees) Data.SaveTree(tree);
            }
            catch (Exception)
            {
                // On any failure the level is emptied, so rows from a previous parent are not
                // shown under the new one.
                Data.DeleteTreeFromLevel(level);
            }
        }

        private static async Task<IEnumerable<Tree>> FetchTree(Country c, int level, bool jump, params string[] ancestors)
        {
            var parameters = CountryParameters(c).ToList();
            parameters.Add((WebEnvironment.treeLevel, level.ToString()));
            // Empty or null ancestors are dropped before joining. Level 1 has none, so it sends an
            // empty inputMenu value; that value is "" and not null, so Get still sends it.
            parameters.Add((WebEnvironment.inputMenu, string.Join(",", ancestors.Where(a => !string.IsNullOrEmpty(a)))));
            if (jump) parameters.Add((WebEnvironment.jumpL3, "1"));
            JToken json = await Get(WebEnvironment.getAutocompleteTree, parameters.ToArray());
            List<Tree> trees = Items<Tree>(json).ToList();
            // The level is set on each row locally, because the per-level delete above relies on
            // it.
            trees.ForEach(t => t.Level = level);
            return trees;
        }
        #endregion

        #region products
        public static async Task SaveProducts(Country c, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_PRODUCTS);
            JToken json = await Get(WebEnvironment.getAutocompleteList, CountryParameters(c));
            Data.DeleteAllProducts();
            // The whole product list is replaced for the country, even when the new list is empty.
            foreach (Product product in Items<Product>(json)) Data.SaveProduct(product);
        }

        public static async Task SaveProductDetailsAsync(Country c, string pn, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_PRODUCTS);
            JToken json = await Get(WebEnvironment.getProduct, CountryParameters(c).Append((WebEnvironment.partnumber, pn)).ToArray());
            // The five deletes are scoped to this part number, so other products' details stay
            // stored.
            Data.DeleteMainDetails(pn);
            Data.DeleteFeatureDetailsFromPN(pn);
            Data.DeleteDocumentsFromPN(pn);
            Data.DeleteBadgesFromPN(pn);
            Data.DeleteSchemesFromPN(pn);

            // The main details are saved only when the answer holds an object under that key;
            // otherwise the part number is left with none.
            if (json[WebEnvironment.mainJson] is JObject main) Data.SaveMainDetails(main.ToObject<MainDetails>());
            foreach (FeatureDetails feature in Items<FeatureDetails>(json[WebEnvironment.featureJson])) Data.SaveFeatureDetails(feature);
            foreach (JToken doc in json[WebEnvironment.docJson] ?? new JArray())
            {
                var document = new Document
                {
                    DocumentID = (string)doc["documentID"],
                    Title = (string)doc[WebEnvironment.titleJson],
                    PartNumber = pn,
                    Categories = (doc["categories"] ?? new JArray()).ToString(Formatting.None)
                };
                Data.SaveDocument(document);
                foreach (File file in Items<File>(doc[WebEnvironment.fileJson]))
                {
                    // Files link to their document through DocRef, using the id read from the
                    // answer.
                    file.DocRef = document.DocumentID;
                    Data.SaveFile(file);
                }
            }
            foreach (Badge badge in Items<Badge>(json[WebEnvironment.badgeJson]))
            {
                badge.PartNumber = pn;
                Data.SaveBadge(badge);
            }
            foreach (JToken item in json[WebEnvironment.schemesJson] ?? new JArray())
            {
                Scheme scheme = item.ToObject<Scheme>();
                scheme.PartNumberRef = pn;
                Data.SaveScheme(scheme);
                foreach (SchemeVersion version in Items<SchemeVersion>(item[WebEnvironment.versions]))
                {
                    // scheme.Id is read after SaveScheme has run and becomes each version's
                    // SchemeRef.
                    version.SchemeRef = scheme.Id;
                    Data.SaveSchemeVersion(version);
                }
            }
        }
        #endregion

        #region content
        public static async Task GetHTMLManuals20(Country c, string lang, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_HTML_MANUALS);
            // The language comes from the lang argument, not from c.Language as in the other
            // methods.
            JToken json = await Get(WebEnvironment.getHTMLManuals20, (WebEnvironment.country, c.Code), (WebEnvironment.language, lang));
            Data.DeleteAllManualHtml();
            foreach (ManualHtml manual in Items<ManualHtml>(json["manuals"])) Data.SaveManualHtml(manual);
            // These type strings are the keys that the next call's DeleteAllFilterByType clears,
            // so they must stay the same on both sides.
            SaveFilters(json["families"], "htlm_manual_family");
            SaveFilters(json["languages"], "htlm_manual_lang");
        }

        private static void SaveFilters(JToken items, string type)
        {
            // The delete runs before the key is checked, so a section missing from the answer
            // empties that filter type, unlike SaveLabels, which keeps old rows.
            Data.DeleteAllFilterByType(type);
            foreach (JToken item in items ?? new JArray())
            {
                Data.SaveFilter(new Filter { FilterId = (string)item["id"], Type = type, Label = (string)item[WebEnvironment.label] });
            }
        }

        public static async Task GetDigitalAcademyList(Country c, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_DA);
            JToken json = await Get(WebEnvironment.getDigitalAcademyList, CountryParameters(c));
            Data.DeleteAllDigitalAcademyPreview();
            Data.DeleteAllDigitalAcademyPreviewLocalizeInfo();
            // A null part number marks these rows as the general list.
            SaveDigitalAcademyPreviews(json["previews"], null);
            SaveFilters(json["role"], "role");
            SaveFilters(json["application"], "application");
            SaveFilters(json["category"], "category");
        }

        public static async Task GetDigitalAcademyListForPn(Country c, string pn, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_DA);
            JToken json = await Get(WebEnvironment.getDigitalAcademyList, CountryParameters(c).Append((WebEnvironment.partnumber, pn)).ToArray());
            // Only this part number's previews are cleared, so the general list and other part
            // numbers' rows stay.
            Data.DeleteAllDigitalAcademyPreviewForPn(pn);
            Data.DeleteAllDigitalAcademyPreviewLocalizeInfoForPn(pn);
            SaveDigitalAcademyPreviews(json["previews"], pn);
        }

        /// <summary>
        /// The rows of a part number keep their own localize ids, "&lt;id&gt;_&lt;pn&gt;", so they
        /// stand beside the general list's.
        /// </summary>
        private static void SaveDigitalAcademyPreviews(JToken previews, string pn)
        {
            foreach (JToken item in previews ?? new JArray())
            {
                DigitalAcademyPreview preview = item.ToObject<DigitalAcademyPreview>();
                preview.PartNumber = pn;
                // The id that SaveDigitalAcademyPreview returns links each localize row to its
                // preview.
                int id = Data.SaveDigitalAcademyPreview(preview);
                foreach (DigitalAcademyPreviewLocalizeInfo info in Items<DigitalAcademyPreviewLocalizeInfo>(item["localize"]))
                {
                    info.PreviewId = id;
                    // Languages are upper-cased, so "it" is stored as "IT".
                    info.Lang = info.Lang?.ToUpper();
                    // For id "12" and part number "ABC" the stored id becomes "12_ABC".
                    if (pn != null) info.Id += "_" + pn;
                    Data.SaveDigitalAcademyPreviewLocalizeInfo(info);
                }
            }
        }

        public static async Task GetDigitalAcademyPost(string id, Action<DigitalAcademyContent> callback)
        {
            // Only the text before the first underscore is sent, so "12_ABC" asks for post "12";
            // an id without an underscore is sent whole. Failures are not caught, and the callback
            // runs only on success.
            JToken json = await Get(WebEnvironment.getDigitalAcademyPost, (WebEnvironment.daLocalizeContentId, id.Split('_')[0]));
            callback(json.ToObject<DigitalAcademyContent>());
        }

        public static async Task GetCarousel(Country c, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_CAROUSEL);
            JToken json = await Get(WebEnvironment.getCarousel, CountryParameters(c));
            // Only this language's carousel rows are removed before the new ones are saved.
            Data.DeleteAllCarouselElements(c.Language);
            SaveCarouselElements(json, "Carousel", c.Language);
        }

        public static async Task GetTour(Country c, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_TOUR);
            JToken json = await Get(WebEnvironment.getStartingTour, CountryParameters(c));
            Data.DeleteAllTourElements(c.Language);
            SaveCarouselElements(json, "Tour", c.Language);
        }

        private static void SaveCarouselElements(JToken items, string type, string lang)
        {
            // Carousel and tour share CarouselElement rows and are told apart by Type. A missing
            // versions object leaves both portrait fields null.
            foreach (JToken item in items)
            {
                JToken versions = item[WebEnvironment.versions];
                Data.SaveCarouselElement(new CarouselElement
                {
                    Link = (string)item["link"],
                    MobilePortrait = (string)versions?["mobilePortrait"],
                    TabletPortrait = (string)versions?["tabletPortrait"],
                    Type = type,
                    Language = lang
                });
            }
        }

        public static async Task GetUCList(Country c, bool showProgress)
        {
            ShowStep(showProgress, LoadingTexts.DOWNLOAD_UC);
            JToken json = await Get(WebEnvironment.getUCList, CountryParameters(c));
            // All nine collections are emptied before any row is saved, once the fetch has
            // succeeded.
            Data.DeleteALLUCDocuments();
            Data.DeleteAllUCFiles();
            Data.DeleteAllUCProducts();
            Data.DeleteALLSoftwares();
            Data.DeleteALLSoftwaresReleases();
            Data.DeleteALLIHubs();
            Data.DeleteAllIHubPreviewLocalizeInfo();
            Data.DeleteAllUCDigitalAcademyPreview();
            Data.DeleteAllUCDigitalAcademyPreviewLocalizeInfo();

            foreach (JToken doc in json[WebEnvironment.ucDocJson] ?? new JArray())
            {
                Data.SaveUCDocument(new UCDocument
                {
                    DocumentID = (string)doc["documentID"],
                    Title = (string)doc[WebEnvironment.titleJson],
                    Categories = (doc["categories"] ?? new JArray()).ToString(Formatting.None),
                    BadgeUrl = (string)doc["badgeUrl"]
                });
                // UC files are saved as they arrive, with no link to their document set here.
                foreach (UCFile file in Items<UCFile>(doc[WebEnvironment.ucFilesJson])) Data.SaveUCFile(file);
            }
            foreach (UCProduct product in Items<UCProduct>(json[WebEnvironment.ucProductsJson])) Data.SaveUCProduct(product);
            foreach (JToken item in json["software"] ?? new JArray())
            {
                Software software = item.ToObject<Software>();
                Data.SaveSoftware(software);
                foreach (SoftwareRelease release in Items<SoftwareRelease>(item["releases"]))
                {
                    // Releases point to their software through SoftwareID as read from the answer.
                    release.SoftwareId = software.SoftwareID;
                    Data.SaveSoftwareRelease(release);
                }
            }
            foreach (JToken item in json["digitalacademy"] ?? new JArray())
            {
                // The id returned by the save links each localize row to its preview, and
                // languages are upper-cased as in the general list.
                int id = Data.SaveUCDigitalAcademyPreview(item.ToObject<UCDigitalAcademyPreview>());
                foreach (UCDigitalAcademyPreviewLocalizeInfo info in Items<UCDigitalAcademyPreviewLocalizeInfo>(item["localize"]))
                {
                    info.PreviewId = id;
                    info.Lang = info.Lang?.ToUpper();
                    Data.SaveUCDigitalAcademyPreviewLocalizeInfo(info);
                }
            }
            foreach (JToken item in json["ihub"] ?? new JArray())
            {
                // The hub's id comes back from SaveIHub and is set on each of its localize rows.
                int hubId = Data.SaveIHub(item.ToObject<IHub>());
                foreach (IHubLocalizeInfo info in Items<IHubLocalizeInfo>(item["localize"]))
                {
                    info.HubId = hubId;
                    Data.SaveIHubPreviewLocalizeInfo(info);
                }
            }
        }

        public static async Task GetUCPreferences(Country c, string email, string token, Action<string> callback, bool showProgress)
        {
            // On any failure the exception is swallowed and the callback is never called, so the
            // caller must not wait on it.
            try
            {
                JToken json = await Get(WebEnvironment.getUCPreferences, CountryParameters(c).Concat(new[] { (WebEnvironment.email, email), (WebEnvironment.token, token) }).ToArray());
                callback((string)json[WebEnvironment.body]);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region QR codes
        public static async Task TranslateQRCode(Country c, string code, QRCodePage page, bool showProgress)
        {
            await TranslateQRCodeWithSystemLang(c, null, code, page, showProgress);
        }

        public static async Task TranslateQRCodeWithSystemLang(Country c, string deviceLang, string code, QRCodePage page, bool showProgress)
        {
            // A null deviceLang is left out of the query by Get, which is how TranslateQRCode
            // sends no device language.
            JToken json = await Get(WebEnvironment.translateQRCode, CountryParameters(c).Concat(new[] { (WebEnvironment.code, code), (WebEnvironment.deviceLang, deviceLang) }).ToArray());
            string type = (string)json[WebEnvironment.type];
            JToken resource = json["resource"];
            // An answer with no type gives null and matches none of the branches, so it falls
            // through to the not-found page.
            if (type == WebEnvironment.pdf)
            {
                page.openPDF(new QRpdf { Resource = (string)resource });
            }
            else if (type == WebEnvironment.product)
            {
                page.openProduct(new QRproduct { Resource = (string)resource });
            }
            else if (type == WebEnvironment.html && resource is JArray && resource.Any())
            {
                List<QRhtml> docs = resource.ToObject<List<QRhtml>>();
                if (docs.Count == 1) page.openHTML(docs[0]);
                else page.open(docs);
            }
            else
            {
                // Reached for an unknown type or an empty HTML list.
                await page.showResourceNotFoundAsync();
            }
        }
        #endregion

        #region account
        public static async Task Login(string user, string password, string token, Action<bool> callback)
        {
            // Transport, HTTP and parse errors are not caught here, so they reach the caller and
            // the callback is skipped.
            JToken json = await Post(WebEnvironment.loginAction, (WebEnvironment.username, user), (WebEnvironment.password, password), (WebEnvironment.token, token));
            // The success flag is read from the login key, not from "success" as in the profile
            // actions.
            bool success = (bool?)json[WebEnvironment.login] ?? false;
            if (success) StoreUser(json[WebEnvironment.body], user);
            callback(success);
        }

        /// <summary>
        /// Booleans are sent as "1" or "0", and the permissions are joined with commas, with an
        /// empty value when the array is null.
        /// </summary>
        public static async Task SignIn(string fname, string lname, string username, string password, string company, string city, string cap, string prov, string tel, string notes, bool newsletter, bool privacy, Country c, string[] permission, string token, Action<bool, string> callback)
        {
            JToken json = await Post(WebEnvironment.signInAction,
                (WebEnvironment.fname, fname), (WebEnvironment.lname, lname), (WebEnvironment.username, username),
                (WebEnvironment.password, password), (WebEnvironment.company, company), (WebEnvironment.city, city),
                (WebEnvironment.cap, cap), (WebEnvironment.prov, prov), (WebEnvironment.tel, tel), (WebEnvironment.notes, notes),
                (WebEnvironment.newsletter, newsletter ? "1" : "0"), (WebEnvironment.privacy, privacy ? "1" : "0"),
                (WebEnvironment.permission, string.Join(",", permission ?? new string[0])),
                (WebEnvironment.country, c.Code), (WebEnvironment.language, c.Language), (WebEnvironment.token, token));
            bool success = (bool?)json[WebEnvironment.signin] ?? false;
            // The user is stored only when the answer also carries a body object, so a success
            // without one still reports true but stores nothing.
            if (success && json[WebEnvironment.body] is JObject body) StoreUser(body, username);
            callback(success, (string)json[WebEnvironment.message] ?? "");
        }

        public static async Task RecoverPassword(string email, Action<bool, string> callback)
        {
            Answer(await Post(WebEnvironment.recoverPassword, (WebEnvironment.email, email)), callback);
        }

        public static async Task ChangePassword(string userId, string oldPassword, string newPassword, Action<bool, string> callback)
        {
            Answer(await Post(WebEnvironment.changePassword, (WebEnvironment.userId, userId), (WebEnvironment.oldPassword, oldPassword), (WebEnvironment.newPassword, newPassword)), callback);
        }

        public static async Task ChangeEmail(string userId, string email, Action<bool, string> callback)
        {
            JToken json = await Post(WebEnvironment.changeEmail, (WebEnvironment.userId, userId), (WebEnvironment.email, email));
            // The stored email changes only on success and before the callback runs, so the
            // callback already sees the new value.
            if ((bool?)json["success"] ?? false) Application.Current.Properties["email"] = email;
            Answer(json, callback);
        }

        public static async Task ChangeRole(string userId, string roleId, Action<bool, string> callback)
        {
            Answer(await Post(WebEnvironment.changeRole, (WebEnvironment.userId, userId), (WebEnvironment.reqPerm, roleId)), callback);
        }
        #endregion

        #region reports
        public static async Task SendFeedback(Country c, string type, string message, string email, DeviceAndScreenInfo info, Action<bool, string> callback, bool showProgress)
        {
            JToken json;
            // The device fields are read inside the try, so a null info is also caught and
            // reported like a connection error.
            try
            {
                json = await Post(WebEnvironment.sendFeedback,
                    (WebEnvironment.feedbackType, type), (WebEnvironment.message, message), (WebEnvironment.email, email),
                    (WebEnvironment.manufacturer, info.Manufacturer), (WebEnvironment.device, info.Device),
                    (WebEnvironment.platform, info.Platform), (WebEnvironment.version, info.Version),
                    (WebEnvironment.screenWidth, info.ScreenWidth), (WebEnvironment.screenHeight, info.ScreenHeight),
                    (WebEnvironment.country, c.Code), (WebEnvironment.language, c.Language));
            }
            catch (Exception)
            {
                // Any failure ends here with a fixed English text instead of a message from the
                // server.
                callback(false, "Connection error");
                return;
            }
            Answer(json, callback);
        }

        public static async Task SendFirebaseToken(string token, string oldToken, bool showProgress)
        {
            // Failures are swallowed, and the answer's body is ignored.
            try
            {
                await Post(WebEnvironment.sendFirebaseToken, (WebEnvironment.token, token), (WebEnvironment.oldToken, oldToken));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// async void, so callers cannot await it; the catch stops any exception, a null country
        /// included, from reaching the synchronization context.
        /// </summary>
        public static async void LogContentPageRequest(string userId, Country c, string elementType, string elementId)
        {
            try
            {
                await Post(WebEnvironment.log, (WebEnvironment.userId, userId), (WebEnvironment.country, c.Code),
                    (WebEnvironment.language, c.Language), (WebEnvironment.elementType, elementType), (WebEnvironment.element, elementId));
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
