/*
 * Keeps a local SQLite cache of products, documents, files, schemes, roles, previews, software and
 * per-language UI labels, reached through one connection taken from the platform's
 * DatabaseConnection service. The constructor creates each table and copies each one into a public
 * ObservableCollection. Those collections are snapshots: later inserts and deletes do not change
 * them, except that DeleteProduct removes one item and the DeleteAll methods swap in a fresh,
 * empty collection. Most database calls run inside the static collisionLock, so every instance in
 * the process shares that one lock. Some deletes cascade: documents drop their files first, and
 * schemes drop their versions first.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Dalvato.renrelor.web;
using System.Collections.ObjectModel;
using Dalvato.renrelor;
using Dalvato.Database;

namespace LocalDataAccess
{
    public class DataAccess
    {
        /// <summary>
        /// Set once in the constructor and never replaced. Every query, insert, delete, drop and
        /// create below goes through this one connection object.
        /// </summary>
        SQLiteConnection database;
        /// <summary>
        /// Loaded from the Product table when the instance is built. DeleteProduct removes one
        /// item, DeleteAllProducts replaces the whole collection, and SaveAllProducts writes its
        /// items to the table. SaveProduct and the queries leave it unchanged.
        /// </summary>
        public ObservableCollection<Product> Products
        { get; set; }
        public ObservableCollection<Country> Countries
        { get; set; }
        public ObservableCollection<MainDetails> MainDetails
        { get; set; }
        public ObservableCollection<FeatureDetails> FeaturesDetails
        { get; set; }
        public ObservableCollection<Language> Languages
        { get; set; }
        public ObservableCollection<Document> Documents
        { get; set; }
        public ObservableCollection<File> Files
        { get; set; }
        public ObservableCollection<FileDownloaded> FileDownloadeds
        { get; set; }
        /// <summary>
        /// Loaded once in the constructor. No Badge method here reads or writes it afterwards, so
        /// it holds what the table had at construction.
        /// </summary>
        public ObservableCollection<Badge> Badges
        { get; set; }
        /// <summary>
        /// SaveAllTrees inserts every item of this collection, and DeleteAllTrees replaces it with
        /// an empty one. Between those calls it only changes if outside code edits it.
        /// </summary>
        public ObservableCollection<Tree> Trees
        { get; set; }
        /// <summary>
        /// The property shares its name with the ManualHtml model type. Inside this class,
        /// ManualHtml as a type and ManualHtml as a value resolve to the class and to this
        /// collection respectively.
        /// </summary>
        public ObservableCollection<ManualHtml> ManualHtml
        { get; set; }
        public ObservableCollection<Role> Roles
        { get; set; }
        public ObservableCollection<UserRole> UserRoles
        { get; set; }
        public ObservableCollection<DigitalAcademyPreview> DigitalAcademyPreviews
        { get; set; }
        public ObservableCollection<DigitalAcademyPreviewLocalizeInfo> DigitalAcademyPreviewLocalizeInfos
        { get; set; }
        public ObservableCollection<DigitalAcademyPreviewLocalizeInfo> DigitalAcademyPreviewLocalizeInfosForPn
        { get; set; }
        /// <summary>
        /// Filled at construction. SaveAllFilters writes it out, and DeleteAllFilters resets it to
        /// an empty collection. DeleteAllFilterByType does not touch it.
        /// </summary>
        public ObservableCollection<Filter> Filters
        { get; set; }
        public ObservableCollection<Scheme> Schemes
        { get; set; }
        public ObservableCollection<SchemeVersion> SchemeVersions
        { get; set; }
        public ObservableCollection<CarouselElement> CarouselElements
        { get; set; }
        public ObservableCollection<UCDocument> UCDocuments
        { get; set; }
        public ObservableCollection<UCFile> UCFiles
        { get; set; }
        public ObservableCollection<UCProduct> UCProducts
        { get; set; }
        public ObservableCollection<Software> Softwares
        { get; set; }
        public ObservableCollection<SoftwareRelease> SoftwareReleases
        { get; set; }
        public ObservableCollection<IHub> IHubs
        { get; set; }
        public ObservableCollection<IHubLocalizeInfo> IHubLocalizeInfos
        { get; set; }
        public ObservableCollection<UCDigitalAcademyPreview> UCDigitalAcademyPreviews
        { get; set; }
        public ObservableCollection<UCDigitalAcademyPreviewLocalizeInfo> UCDigitalAcademyPreviewLocalizeInfos
        { get; set; }
        public ObservableCollection<MenuLabels> MenuLabels
        { get; set; }
        public ObservableCollection<ProductPageLabels> ProductPageLabels
        { get; set; }
        public ObservableCollection<CountryPageLabels> CountryPageLabels
        { get; set; }
        public ObservableCollection<SupportPageLabels> SupportPageLabels
        { get; set; }
        public ObservableCollection<DownloadPageLabels> DownloadPageLabels
        { get; set; }
        public ObservableCollection<LoginLabels> LoginLabels
        { get; set; }
        public ObservableCollection<RecPassLabels> RecPassLabels
        { get; set; }
        public ObservableCollection<SignInLabels> SignInLabels
        { get; set; }
        public ObservableCollection<ProfileLabels> ProfileLabels
        { get; set; }
        public ObservableCollection<PrivacyLabels> PrivacyLabels
        { get; set; }
        public ObservableCollection<FeedbackLabels> FeedbackLabels
        { get; set; }
        public ObservableCollection<TourLabels> TourLabels
        { get; set; }
        public ObservableCollection<UCLabels> UCLabels
        { get; set; }
        /// <summary>
        /// Loaded at construction and reset by DeleteAllLastUpdates. GetLastUpdates reads the table
        /// directly, not this collection.
        /// </summary>
        public ObservableCollection<LastUpdates> LastUpdates
        { get; set; }
        public static int DB_VERSION = 22;
        /// <summary>
        /// Static, so all instances lock on the same object. Each method holds it only around its
        /// own database calls. The delete loops below take it once per row, not once for the whole
        /// loop.
        /// </summary>
        private static object collisionLock = new object();

        /// <summary>
        /// Creates every table and then loads each into its matching observable collection.
        /// CreateTable leaves an existing table and its rows in place, so opening an existing store
        /// keeps its data. Tables must exist before the Table&lt;T&gt;() reads below, or those
        /// reads fail on a fresh database. A failure goes on to the caller.
        /// </summary>
        public DataAccess()
        {
            try
            {
                // DependencyService returns the platform's registered implementation of
                // DatabaseConnection. Xamarin.Forms gives null when none is registered, and then
                // the DbConnection call throws before any table is created.
                database = DependencyService.Get<DatabaseConnection>().DbConnection();
                // The creates run in the same order as the loads below. A new model type needs a
                // line in both lists; without the create, its Table read throws on a fresh store,
                // and without the load, its collection property stays null.
                database.CreateTable<Country>();
                database.CreateTable<Product>();
                database.CreateTable<MainDetails>();
                database.CreateTable<FeatureDetails>();
                database.CreateTable<Language>();
                database.CreateTable<Document>();
                database.CreateTable<File>();
                database.CreateTable<FileDownloaded>();
                database.CreateTable<Badge>();
                database.CreateTable<Tree>();
                database.CreateTable<ManualHtml>();
                database.CreateTable<Role>();
                database.CreateTable<UserRole>();
                database.CreateTable<DigitalAcademyPreview>();
                database.CreateTable<DigitalAcademyPreviewLocalizeInfo>();
                database.CreateTable<Filter>();
                database.CreateTable<Scheme>();
                database.CreateTable<SchemeVersion>();
                database.CreateTable<CarouselElement>();
                database.CreateTable<UCDocument>();
                database.CreateTable<UCFile>();
                database.CreateTable<UCProduct>();
                database.CreateTable<Software>();
                database.CreateTable<SoftwareRelease>();
                database.CreateTable<IHub>();
                database.CreateTable<IHubLocalizeInfo>();
                database.CreateTable<UCDigitalAcademyPreview>();
                database.CreateTable<UCDigitalAcademyPreviewLocalizeInfo>();
                database.CreateTable<MenuLabels>();
                database.CreateTable<ProductPageLabels>();
                database.CreateTable<CountryPageLabels>();
                database.CreateTable<SupportPageLabels>();
                database.CreateTable<DownloadPageLabels>();
                database.CreateTable<LoginLabels>();
                database.CreateTable<RecPassLabels>();
                database.CreateTable<SignInLabels>();
                database.CreateTable<ProfileLabels>();
                database.CreateTable<PrivacyLabels>();
                database.CreateTable<FeedbackLabels>();
                database.CreateTable<TourLabels>();
                database.CreateTable<UCLabels>();
                database.CreateTable<LastUpdates>();
                

                //Observable
                Countries = new ObservableCollection<Country>(database.Table<Country>());
                // Each collection is built by enumerating its whole table once, like Countries
                // above. The result is an in-memory copy, so later Insert or Delete calls on the
                // table do not reach it.
                Products = new ObservableCollection<Product>(database.Table<Product>());
                MainDetails= new ObservableCollection<MainDetails>(database.Table<MainDetails>());
                FeaturesDetails= new ObservableCollection<FeatureDetails>(database.Table<FeatureDetails>());
                Languages= new ObservableCollection<Language>(database.Table<Language>());
                Documents = new ObservableCollection<Document>(database.Table<Document>());
                Files = new ObservableCollection<File>(database.Table<File>());
                FileDownloadeds = new ObservableCollection<FileDownloaded>(database.Table<FileDownloaded>());
                Badges = new ObservableCollection<Badge>(database.Table<Badge>());
                Trees = new ObservableCollection<Tree>(database.Table<Tree>());
                ManualHtml = new ObservableCollection<ManualHtml>(database.Table<ManualHtml>());
                Roles = new ObservableCollection<Role>(database.Table<Role>());
                UserRoles = new ObservableCollection<UserRole>(database.Table<UserRole>());
                DigitalAcademyPreviews = new ObservableCollection<DigitalAcademyPreview>(database.Table<DigitalAcademyPreview>());
                DigitalAcademyPreviewLocalizeInfos= new ObservableCollection<DigitalAcademyPreviewLocalizeInfo>(database.Table<DigitalAcademyPreviewLocalizeInfo>());
                Filters= new ObservableCollection<Filter>(database.Table<Filter>());
                Schemes = new ObservableCollection<Scheme>(database.Table<Scheme>());
                SchemeVersions = new ObservableCollection<SchemeVersion>(database.Table<SchemeVersion>());
                CarouselElements = new ObservableCollection<CarouselElement>(database.Table<CarouselElement>());
                UCDocuments = new ObservableCollection<UCDocument>(database.Table<UCDocument>());
                UCFiles = new ObservableCollection<UCFile>(database.Table<UCFile>());
                UCProducts = new ObservableCollection<UCProduct>(database.Table<UCProduct>());
                Softwares = new ObservableCollection<Software>(database.Table<Software>());
                SoftwareReleases = new ObservableCollection<SoftwareRelease>(database.Table<SoftwareRelease>());
                IHubs = new ObservableCollection<IHub>(database.Table<IHub>());
                IHubLocalizeInfos = new ObservableCollection<IHubLocalizeInfo>(database.Table<IHubLocalizeInfo>());
                UCDigitalAcademyPreviews = new ObservableCollection<UCDigitalAcademyPreview>(database.Table<UCDigitalAcademyPreview>());
                UCDigitalAcademyPreviewLocalizeInfos = new ObservableCollection<UCDigitalAcademyPreviewLocalizeInfo>(database.Table<UCDigitalAcademyPreviewLocalizeInfo>());
                MenuLabels = new ObservableCollection<MenuLabels>(database.Table<MenuLabels>());
                ProductPageLabels = new ObservableCollection<ProductPageLabels>(database.Table<ProductPageLabels>());
                CountryPageLabels = new ObservableCollection<CountryPageLabels>(database.Table<CountryPageLabels>());
                SupportPageLabels = new ObservableCollection<SupportPageLabels>(database.Table<SupportPageLabels>());
                DownloadPageLabels = new ObservableCollection<DownloadPageLabels>(database.Table<DownloadPageLabels>());
                LoginLabels = new ObservableCollection<LoginLabels>(database.Table<LoginLabels>());
                RecPassLabels = new ObservableCollection<RecPassLabels>(database.Table<RecPassLabels>());
                SignInLabels = new ObservableCollection<SignInLabels>(database.Table<SignInLabels>());
                ProfileLabels = new ObservableCollection<ProfileLabels>(database.Table<ProfileLabels>());
                PrivacyLabels = new ObservableCollection<PrivacyLabels>(database.Table<PrivacyLabels>());
                FeedbackLabels = new ObservableCollection<FeedbackLabels>(database.Table<FeedbackLabels>());
                TourLabels = new ObservableCollection<TourLabels>(database.Table<TourLabels>());
                UCLabels = new ObservableCollection<UCLabels>(database.Table<UCLabels>());
                LastUpdates= new ObservableCollection<LastUpdates>(database.Table<LastUpdates>());
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Country
        /// <summary>
        /// Adds one row and returns the Name of the object passed in. Countries is not updated. If
        /// the insert throws, the exception leaves through the lock statement, which releases
        /// collisionLock on the way out.
        /// </summary>
        public String SaveCountry(Country countryInstance)
        {
            lock (collisionLock)
            {
                database.Insert(countryInstance);
                return countryInstance.Name;
            }
        }
        /// <summary>
        /// Raw SQL loads every country row into a list, and Count is taken from that list. The cost
        /// grows with the table, and an empty table gives 0.
        /// </summary>
        public int GetCountriesCount()
        {
            lock (collisionLock)
            {
                return database.Query<Country>("SELECT * FROM country").Count;
            }

        }
        /// <summary>
        /// sqlite-net turns the OrderBy into an ORDER BY on Name, so sorting follows the column's
        /// collation. Under SQLite's default binary collation, 'Zambia' sorts before 'austria',
        /// because uppercase letters sort ahead of lowercase ones.
        /// </summary>
        public IEnumerable<Country> GetAllCountries()
        {
            lock (collisionLock)
            {

                return database.Table<Country>().OrderBy(country => country.Name).AsEnumerable();

            }
        }
        /// <summary>
        /// Compares Code with = in SQL. Under SQLite's default collation, text comparison is
        /// case-sensitive, so 'it' does not match 'IT'. An unknown code gives an empty sequence,
        /// not null.
        /// </summary>
        public IEnumerable<Country> GetCountryNameByCode(string code)
        {
            lock (collisionLock)
            {
                return database.Table<Country>().Where(country => country.Code == code).AsEnumerable();


            }
        }

        /// <summary>
        /// Exact, case-sensitive Name match. A name with no row gives an empty sequence that
        /// callers can test with Any or FirstOrDefault.
        /// </summary>
        public IEnumerable<Country> GetCountryByName(String name)
        {
            lock (collisionLock)
            {
                return database.Table<Country>().Where(country => country.Name == name).AsEnumerable();
            }
        }

        #endregion

        #region Product
        /// <summary>
        /// Exact PartNumber match. The sequence is empty for an unknown part number and never null.
        /// </summary>
        public IEnumerable<Product> GetFilteredProducts(string partNumber)
        {
            lock (collisionLock)
            {

                return database.Table<Product>().Where(product => product.PartNumber == partNumber).AsEnumerable();

            }
        }

        /// <summary>
        /// Takes no argument: it runs a fixed SQL string with a fixed Country value against a table
        /// named Item. sqlite-net maps each result column onto the Product property of the same
        /// name.
        /// </summary>
        public IEnumerable<Product> GetFilteredProducts()
        {
            lock (collisionLock)
            {

                return database.Query<Product>("SELECT * FROM Item WHERE Country = 'Italy'").AsEnumerable();

            }
        }

        /// <summary>
        /// The identity Select is LINQ to Objects over the table query. It walks every row and
        /// hands each back unchanged, so the result is the whole table in scan order.
        /// </summary>
        public IEnumerable<Product> GetAllProducts()
        {
            lock (collisionLock)
            {
                return database.Table<Product>().Select(product =>
                {
                    return product;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// The Select runs in memory after sqlite-net has read full Product rows. Every column is
        /// loaded, and only PartNumber is kept, one string per row, including nulls.
        /// </summary>
        public IEnumerable<string> GetAllProductsID()
        {
            lock (collisionLock)
            {
                return database.Table<Product>().Select(product =>
                {
                    return product.PartNumber;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Returns the PartNumber of the object that was inserted. The Products collection is not
        /// updated, so it must be reloaded to show the new row.
        /// </summary>
        public String SaveProduct(Product productInstance)
        {
            lock (collisionLock)
            {
                database.Insert(productInstance);
                return productInstance.PartNumber;
            }
        }

        /// <summary>
        /// Inserts each item of the Products collection as a new row, without emptying the table
        /// first. The whole loop holds the lock, so no other locked call runs between the inserts.
        /// If one insert throws, the rows inserted before it stay written, because no transaction
        /// is opened.
        /// </summary>
        public void SaveAllProducts()
        {
            lock (collisionLock)
            {
                foreach (Product item in Products)
                {
                    database.Insert(item);
                }
            }
        }

        /// <summary>
        /// Uses PartNumber as the primary key value for Delete&lt;Product&gt;. A null PartNumber
        /// skips the database, but the item is still removed from Products. Remove runs outside the
        /// lock and silently does nothing when the item is not in the collection. The return value
        /// is the key that was used, or null.
        /// </summary>
        public String DeleteProduct(Product productInstance)
        {
            var id = productInstance.PartNumber;
            if (id != null)
            {
                lock (collisionLock)
                {
                    database.Delete<Product>(id);
                }
            }
            Products.Remove(productInstance);
            return id;
        }

        /// <summary>
        /// Drop plus create is how this class empties a table. It removes every row and rebuilds
        /// the table from the current Product mapping, so columns added to the model appear here.
        /// </summary>
        public void DeleteAllProducts()
        {
            lock (collisionLock)
            {
                database.DropTable<Product>();
                database.CreateTable<Product>();
            }
            // Products then points at a new, empty collection read from the fresh table. This
            // class raises no property change notice, so anything bound to the old instance keeps
            // showing its old items.
            Products = null;
            Products = new ObservableCollection<Product>(database.Table<Product>());
        }
        #endregion

        #region MainDetails
        /// <summary>
        /// Matches rows on PartNumber. The sequence may hold several rows, while DeleteMainDetails
        /// removes by primary key.
        /// </summary>
        public IEnumerable<MainDetails> GetMainDetails(string partNumber)
        {
            lock (collisionLock)
            {

                return database.Table<MainDetails>().Where(mainDetails => mainDetails.PartNumber == partNumber).AsEnumerable();

            }
        }


        /// <summary>
        /// Inserts one row and returns the PartNumber it carried. Nothing in MainDetails is kept in
        /// memory here.
        /// </summary>
        public String SaveMainDetails(MainDetails mainDetailsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(mainDetailsInstance);
                return mainDetailsInstance.PartNumber;
            }
        }

        /// <summary>
        /// Hands partNumber to Delete&lt;MainDetails&gt; as a primary key value, so at most the one
        /// row with that key is removed. With a null argument, no delete runs and null is returned.
        /// </summary>
        public string DeleteMainDetails(string partNumber)
        {
            var id = partNumber;
            if (id != null)
            {
                lock (collisionLock)
                {
                    database.Delete<MainDetails>(id);
                }
            }
            return id;
        }
        #endregion

        #region FeatureDetails
        /// <summary>
        /// Finds every feature of the part number. DeleteFeatureDetailsFromPN uses this same query
        /// to choose what to delete.
        /// </summary>
        public IEnumerable<FeatureDetails> GetFeatureDetailsFromPN(string partNumber)
        {
            lock (collisionLock)
            {

                return database.Table<FeatureDetails>().Where(featureDetails => featureDetails.PartNumber == partNumber).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns PartNumber, not the feature's Id. Two features saved for one part return the
        /// same string.
        /// </summary>
        public String SaveFeatureDetails(FeatureDetails featureDetailsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(featureDetailsInstance);
                return featureDetailsInstance.PartNumber;
            }
        }

        /// <summary>
        /// Reads the matching features, then deletes each one by its Id under a fresh lock per row.
        /// It returns true whether or not anything matched. A failing delete throws, leaving
        /// earlier rows deleted and later ones in place. For example, with features 1, 2 and 3 on
        /// 'P1', a failure on 2 leaves only 2 and 3.
        /// </summary>
        public bool DeleteFeatureDetailsFromPN(string partNumber)
        {
            foreach (FeatureDetails feature in GetFeatureDetailsFromPN(partNumber))
            {
                var id = feature.Id;
                lock (collisionLock)
                {
                    database.Delete<FeatureDetails>(id);
                }
            }
            return true;
        }
        #endregion

        #region Language
        /// <summary>
        /// Exact, case-sensitive Code match against the Language table. An unknown code gives an
        /// empty sequence.
        /// </summary>
        public IEnumerable<Language> GetLanguageByCode(string languageCode)
        {
            lock (collisionLock)
            {

                return database.Table<Language>().Where(language => language.Code == languageCode).AsEnumerable();

            }
        }

        /// <summary>
        /// Matches on the full Name text. Use GetLanguageByCode when a code is at hand.
        /// </summary>
        public IEnumerable<Language> GetLanguageByName(string languageName)
        {
            lock (collisionLock)
            {

                return database.Table<Language>().Where(language => language.Name == languageName).AsEnumerable();

            }
        }

        /// <summary>
        /// Runs the same query as GetLanguageByCode, so for any code both return the same rows.
        /// </summary>
        public IEnumerable<Language> GetLanguageNameByCode(string code)
        {
            lock (collisionLock)
            {

                return database.Table<Language>().Where(language => language.Code == code).AsEnumerable();
            }
        }

        /// <summary>
        /// Sorted in SQL by Name, using the column's collation, which is binary unless the model
        /// sets another.
        /// </summary>
        public IEnumerable<Language> GetAllLanguages()
        {
            lock (collisionLock)
            {

                return database.Table<Language>().OrderBy(language => language.Name).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns the Code of the inserted language. Languages is not refreshed.
        /// </summary>
        public String SaveLanguage(Language languageInstance)
        {
            lock (collisionLock)
            {
                database.Insert(languageInstance);
                return languageInstance.Code;
            }
        }

        /// <summary>
        /// Loads every row of the language table through raw SQL and counts the list. An empty
        /// table gives 0.
        /// </summary>
        public int GetLanguagesCount()
        {
            lock (collisionLock)
            {
                return database.Query<Country>("SELECT * FROM language").Count;
            }

        }
        #endregion

        #region Document
        /// <summary>
        /// Returns the documents whose PartNumber matches. DeleteDocumentsFromPN walks this result
        /// to cascade.
        /// </summary>
        public IEnumerable<Document> GetDocumentsFromPN(string partNumber)
        {
            lock (collisionLock)
            {

                return database.Table<Document>().Where(document => document.PartNumber == partNumber).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns DocumentID, which DeleteDocumentsFromPN later uses as both the File DocRef and
        /// the document's primary key.
        /// </summary>
        public String SaveDocument(Document documentInstance)
        {
            lock (collisionLock)
            {
                database.Insert(documentInstance);
                return documentInstance.DocumentID;
            }
        }

        /// <summary>
        /// Cascades two levels for each matching document: first the File rows whose DocRef equals
        /// its DocumentID, then the document itself. For example, part 'P1' with documents 'D1' and
        /// 'D2' removes D1's files, D1, D2's files, then D2. It returns true even when the part has
        /// no documents.
        /// </summary>
        public bool DeleteDocumentsFromPN(string partNumber)
        {
            foreach (Document document in GetDocumentsFromPN(partNumber))
            {
                var id = document.DocumentID;
                // Runs before the document delete. If removing files throws, the document row is
                // still present, so a repeat call finds it and tries the files again.
                DeleteFilesFromDocRef(id);
                lock (collisionLock)
                {
                    database.Delete<Document>(id);
                }
            }
            return true;
        }
        #endregion

        #region File
        /// <summary>
        /// Lists the File rows that point at one document through DocRef. A document with no files
        /// gives an empty sequence.
        /// </summary>
        public IEnumerable<File> GetFilesFromDoc(string doc_ref)
        {
            lock (collisionLock)
            {

                return database.Table<File>().Where(file => file.DocRef == doc_ref).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns Doc_id, the value DeleteFilesFromDocRef later passes as the primary key.
        /// </summary>
        public String SaveFile(File fileInstance)
        {
            lock (collisionLock)
            {
                database.Insert(fileInstance);
                return fileInstance.Doc_id;
            }
        }

        /// <summary>
        /// Finds rows by DocRef but deletes each one through its Doc_id key, one lock per row. It
        /// always returns true. A DocRef with no files leaves the table unchanged.
        /// </summary>
        public bool DeleteFilesFromDocRef(string doc_ref)
        {
            foreach (File file in GetFilesFromDoc(doc_ref))
            {
                var id = file.Doc_id;
                lock (collisionLock)
                {
                    database.Delete<File>(id);
                }
            }
            return true;
        }
        #endregion

        #region FileDownloaded
        /// <summary>
        /// Matches on Doc_id. DeleteDownloadedFileFromDocId relies on this query to find its rows.
        /// </summary>
        public IEnumerable<FileDownloaded> GetDownloadedFilesFromId(string id)
        {
            lock (collisionLock)
            {

                return database.Table<FileDownloaded>().Where(file => file.Doc_id == id).AsEnumerable();

            }
        }

        /// <summary>
        /// Records a downloaded file as a new row and returns its Doc_id. Saving the same file
        /// twice goes to Insert both times.
        /// </summary>
        public String SaveDownloadedFile(FileDownloaded fileInstance)
        {
            lock (collisionLock)
            {
                database.Insert(fileInstance);
                return fileInstance.Doc_id;
            }
        }

        /// <summary>
        /// Every row found has Doc_id equal to doc_id, so each pass hands the same key to Delete.
        /// The first pass removes the keyed row, and a later pass deletes zero rows without
        /// throwing.
        /// </summary>
        public bool DeleteDownloadedFileFromDocId(string doc_id)
        {
            foreach (FileDownloaded file in GetDownloadedFilesFromId(doc_id))
            {
                var id = file.Doc_id;
                lock (collisionLock)
                {
                    database.Delete<FileDownloaded>(id);
                }
            }
            return true;
        }

        /// <summary>
        /// Reverse buffers the whole table and yields it backwards. No ORDER BY is given, so the
        /// base order is SQLite's scan order, which for a plain rowid table usually follows
        /// insertion. The newest rows then come first, but SQLite does not promise that order.
        /// </summary>
        public IEnumerable<FileDownloaded> GetAllDownloadedFiles()
        {
            lock (collisionLock)
            {
                return database.Table<FileDownloaded>().Select(file =>
                {
                    return file;
                }).AsEnumerable().Reverse();
            }
        }
        #endregion

        #region Badge
        /// <summary>
        /// Exact PartNumber match against the Badge table.
        /// </summary>
        public IEnumerable<Badge> GetBadgesFromPN(string partNumber)
        {
            lock (collisionLock)
            {

                return database.Table<Badge>().Where(badge => badge.PartNumber == partNumber).AsEnumerable();

            }
        }

        /// <summary>
        /// Id is read after Insert. If the model's Id is an auto-increment key, sqlite-net has
        /// already written the new value into the object, and that value is what the string holds.
        /// </summary>
        public String SaveBadge(Badge badgeInstance)
        {
            lock (collisionLock)
            {
                database.Insert(badgeInstance);
                return badgeInstance.Id.ToString();
            }
        }

        /// <summary>
        /// For each badge of the part, it first deletes the File rows whose DocRef equals the badge
        /// Id as text, then the badge. The key reaches Delete&lt;Badge&gt; as a string, so SQLite's
        /// affinity rules decide the match. With an INTEGER key column, '5' is converted to 5 and
        /// matches.
        /// </summary>
        public bool DeleteBadgesFromPN(string partNumber)
        {
            foreach (Badge badge in GetBadgesFromPN(partNumber))
            {
                var id = badge.Id.ToString();
                DeleteFilesFromDocRef(id);
                lock (collisionLock)
                {
                    database.Delete<Badge>(id);
                }
            }
            return true;
        }
        #endregion

        #region Tree
        /// <summary>
        /// Compares Level as an integer. A level with no nodes gives an empty sequence.
        /// </summary>
        public IEnumerable<Tree> GetTreeFromLevel(int level)
        {
            lock (collisionLock)
            {

                return database.Table<Tree>().Where(tree => tree.Level == level).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns the Id of the inserted node. Trees is not updated.
        /// </summary>
        public String SaveTree(Tree treeInstance)
        {
            lock (collisionLock)
            {
                database.Insert(treeInstance);
                return treeInstance.Id;
            }
        }

        /// <summary>
        /// Inserts every node in the Trees collection, holding the lock across the whole loop. A
        /// throw part way through keeps the nodes already written.
        /// </summary>
        public void SaveAllTrees()
        {
            lock (collisionLock)
            {
                foreach (Tree item in Trees)
                {
                    database.Insert(item);
                }
            }
        }

        /// <summary>
        /// Rebuilds the Tree table empty, then replaces Trees with a new empty collection.
        /// References to the old collection still hold the old nodes.
        /// </summary>
        public void DeleteAllTrees()
        {
            lock (collisionLock)
            {
                database.DropTable<Tree>();
                database.CreateTable<Tree>();
            }
            Trees = null;
            Trees = new ObservableCollection<Tree>(database.Table<Tree>());
        }

        /// <summary>
        /// Removes only the nodes whose Level equals level, one delete per Id, and leaves other
        /// levels in place. Trees is not changed.
        /// </summary>
        public bool DeleteTreeFromLevel(int level)
        {
            foreach (Tree tree in GetTreeFromLevel(level))
            {
                var id = tree.Id;
                lock (collisionLock)
                {
                    database.Delete<Tree>(id);
                }
            }
            return true;
        }
        #endregion

        #region ManualHtml
        /// <summary>
        /// Exact Title match. A title with no page gives an empty sequence.
        /// </summary>
        public IEnumerable<ManualHtml> GetManualHtmlFromTitle(string title)
        {
            lock (collisionLock)
            {

                return database.Table<ManualHtml>().Where(manualHtml => manualHtml.Title == title).AsEnumerable();

            }
        }
        /// <summary>
        /// Identity Select over the whole ManualHtml table, returned in scan order.
        /// </summary>
        public IEnumerable<ManualHtml> GetAllManualHtml()
        {
            lock (collisionLock)
            {
                return database.Table<ManualHtml>().Select(manualHtml =>
                {
                    return manualHtml;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Returns Doc_id. The ManualHtml collection is left as it is.
        /// </summary>
        public String SaveManualHtml(ManualHtml manualHtml)
        {
            lock (collisionLock)
            {
                database.Insert(manualHtml);
                return manualHtml.Doc_id;
            }
        }

        /// <summary>
        /// In the foreach, the loop type is the model class and the sequence is this class's
        /// ManualHtml collection property. C# resolves the shared name by context.
        /// </summary>
        public void SaveAllManualHtml()
        {
            lock (collisionLock)
            {
                foreach (ManualHtml item in ManualHtml)
                {
                    database.Insert(item);
                }
            }
        }

        /// <summary>
        /// Empties the table by drop and create, then swaps the collection for a fresh empty one
        /// read from that table.
        /// </summary>
        public void DeleteAllManualHtml()
        {
            lock (collisionLock)
            {
                database.DropTable<ManualHtml>();
                database.CreateTable<ManualHtml>();
            }
            ManualHtml = null;
            ManualHtml = new ObservableCollection<ManualHtml>(database.Table<ManualHtml>());
        }
        #endregion

        #region Role
        /// <summary>
        /// Matches Role on Id. A key that is not present gives an empty sequence rather than null.
        /// </summary>
        public IEnumerable<Role> GetRole(string id)
        {
            lock (collisionLock)
            {

                return database.Table<Role>().Where(roles => roles.Id == id).AsEnumerable();

            }
        }
        /// <summary>
        /// Returns every stored role unchanged, in scan order.
        /// </summary>
        public IEnumerable<Role> GetRoles()
        {
            lock (collisionLock)
            {
                return database.Table<Role>().Select(roles =>
                {
                    return roles;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Returns the Id of the role that was inserted.
        /// </summary>
        public String SaveRole(Role role)
        {
            lock (collisionLock)
            {
                database.Insert(role);
                return role.Id;
            }
        }

        /// <summary>
        /// Writes each item of Roles while holding the lock for the whole loop. The table is not
        /// cleared first.
        /// </summary>
        public void SaveAllRoles()
        {
            lock (collisionLock)
            {
                foreach (Role item in Roles)
                {
                    database.Insert(item);
                }
            }
        }

        /// <summary>
        /// After this call, both the Role table and the Roles collection are empty.
        /// </summary>
        public void DeleteAllRoles()
        {
            lock (collisionLock)
            {
                database.DropTable<Role>();
                database.CreateTable<Role>();
            }
            Roles = null;
            Roles = new ObservableCollection<Role>(database.Table<Role>());
        }
        #endregion

        #region UserRole
        /// <summary>
        /// Returns all user-role rows, with no filter.
        /// </summary>
        public IEnumerable<UserRole> GetUserRoles()
        {
            lock (collisionLock)
            {
                return database.Table<UserRole>().Select(userRoles =>
                {
                    return userRoles;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Inserts one user role and returns its Id.
        /// </summary>
        public String SaveUserRole(UserRole userRole)
        {
            lock (collisionLock)
            {
                database.Insert(userRole);
                return userRole.Id;
            }
        }

        /// <summary>
        /// Inserts every item of UserRoles. Existing rows stay in the table.
        /// </summary>
        public void SaveAllUserRoles()
        {
            lock (collisionLock)
            {
                foreach (UserRole item in UserRoles)
                {
                    database.Insert(item);
                }
            }
        }

        /// <summary>
        /// Drops and recreates the table, then replaces UserRoles with an empty collection.
        /// </summary>
        public void DeleteAllUserRoles()
        {
            lock (collisionLock)
            {
                database.DropTable<UserRole>();
                database.CreateTable<UserRole>();
            }
            UserRoles = null;
            UserRoles = new ObservableCollection<UserRole>(database.Table<UserRole>());
        }
        #endregion

        #region DigitalAcademyPreview
        /// <summary>
        /// Returns every preview with no filter, in scan order.
        /// </summary>
        public IEnumerable<DigitalAcademyPreview> GetDigitalAcademyPreview()
        {
            lock (collisionLock)
            {
                return database.Table<DigitalAcademyPreview>().Select(digitalAcademyPreview =>
                {
                    return digitalAcademyPreview;
                }).AsEnumerable();
            }
        }
        /// <summary>
        /// Called with no argument, partnumber is null. sqlite-net turns an equality with a null
        /// value into IS NULL, so the call returns the previews that have no PartNumber.
        /// </summary>
        public IEnumerable<DigitalAcademyPreview> GetDigitalAcademyPreviewForPn(string partnumber = null)
        {
            lock (collisionLock)
            {

                return database.Table<DigitalAcademyPreview>().Where(digitalAcademyPreview => digitalAcademyPreview.PartNumber == partnumber).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns the integer Id read from the object after Insert.
        /// </summary>
        public int SaveDigitalAcademyPreview(DigitalAcademyPreview digitalAcademyPreview)
        {
            lock (collisionLock)
            {
                database.Insert(digitalAcademyPreview);
                return digitalAcademyPreview.Id;
            }
        }

        /// <summary>
        /// Inserts each item of DigitalAcademyPreviews under one lock, without clearing the table
        /// first.
        /// </summary>
        public void SaveAllDigitalAcademyPreviews()
        {
            lock (collisionLock)
            {
                foreach (DigitalAcademyPreview item in DigitalAcademyPreviews)
                {
                    database.Insert(item);
                }
            }
        }

        /// <summary>
        /// Empties the preview table and replaces DigitalAcademyPreviews with an empty collection.
        /// The localize-info rows are left alone and have their own DeleteAll.
        /// </summary>
        public void DeleteAllDigitalAcademyPreview()
        {
            lock (collisionLock)
            {
                database.DropTable<DigitalAcademyPreview>();
                database.CreateTable<DigitalAcademyPreview>();
            }
            DigitalAcademyPreviews = null;
            DigitalAcademyPreviews = new ObservableCollection<DigitalAcademyPreview>(database.Table<DigitalAcademyPreview>());
        }
        /// <summary>
        /// A single SQL DELETE with a WHERE on PartNumber. Unlike the loop deletes elsewhere, it
        /// does not read rows first. DigitalAcademyPreviews is not updated.
        /// </summary>
        public void DeleteAllDigitalAcademyPreviewForPn(string partnumber)
        {
            lock (collisionLock)
            {
                database.Table<DigitalAcademyPreview>().Delete(digitalAcademyPreview => digitalAcademyPreview.PartNumber == partnumber);
            }
        }
        #endregion

        #region DigitalAcademyPreviewLocalizeInfo
        /// <summary>
        /// Returns every localize-info row, in scan order.
        /// </summary>
        public IEnumerable<DigitalAcademyPreviewLocalizeInfo> GetDigitalAcademyPreviewLocalizeInfo()
        {
            lock (collisionLock)
            {
                return database.Table<DigitalAcademyPreviewLocalizeInfo>().Select(digitalAcademyPreviewLocalizeInfo =>
                {
                    return digitalAcademyPreviewLocalizeInfo;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Matches on the integer PreviewId, linking these rows to DigitalAcademyPreview Ids as
        /// returned by SaveDigitalAcademyPreview.
        /// </summary>
        public IEnumerable<DigitalAcademyPreviewLocalizeInfo> GetDigitalAcademyPreviewLocalizeInfoFromPreviewId(int previewId)
        {
            lock (collisionLock)
            {

                return database.Table<DigitalAcademyPreviewLocalizeInfo>().Where(digitalAcademyPreviewLocalizeInfo => digitalAcademyPreviewLocalizeInfo.PreviewId == previewId).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns the text Id. The ForPn delete below matches the end of this Id.
        /// </summary>
        public string SaveDigitalAcademyPreviewLocalizeInfo(DigitalAcademyPreviewLocalizeInfo digitalAcademyPreviewLocalizeInfo)
        {
            lock (collisionLock)
            {
                database.Insert(digitalAcademyPreviewLocalizeInfo);
                return digitalAcademyPreviewLocalizeInfo.Id;
            }
        }

        /// <summary>
        /// Inserts every item of DigitalAcademyPreviewLocalizeInfos under one lock. Existing rows
        /// are kept.
        /// </summary>
        public void SaveAllDigitalAcademyPreviewLocalizeInfos()
        {
            lock (collisionLock)
            {
                foreach (DigitalAcademyPreviewLocalizeInfo item in DigitalAcademyPreviewLocalizeInfos)
                {
                    database.Insert(item);
                }
            }
        }
        /// <summary>
        /// Matches on the end of Id, not on a separate column. For example, the part number "AB12"
        /// builds the filter "_AB12", which removes "7_AB12" but not "7_AB123".
        /// </summary>
        public void DeleteAllDigitalAcademyPreviewLocalizeInfoForPn(string partnumber)
        {
            string partNumberFilter = "_" + partnumber;
            lock (collisionLock)
            {
                // Runs as one DELETE statement inside the lock. The in-memory collection is left
                // unchanged.
                database.Table<DigitalAcademyPreviewLocalizeInfo>().Delete((localizeInfo) => localizeInfo.Id.EndsWith(partNumberFilter));
            }
        }


        /// <summary>
        /// Empties the table and replaces DigitalAcademyPreviewLocalizeInfos with an empty
        /// collection. DigitalAcademyPreviewLocalizeInfosForPn is not touched.
        /// </summary>
        public void DeleteAllDigitalAcademyPreviewLocalizeInfo()
        {
            lock (collisionLock)
            {
                database.DropTable<DigitalAcademyPreviewLocalizeInfo>();
                database.CreateTable<DigitalAcademyPreviewLocalizeInfo>();
            }
            DigitalAcademyPreviewLocalizeInfos = null;
            DigitalAcademyPreviewLocalizeInfos = new ObservableCollection<DigitalAcademyPreviewLocalizeInfo>(database.Table<DigitalAcademyPreviewLocalizeInfo>());
        }
        #endregion

        #region Filter
        /// <summary>
        /// Returns every filter row, with no type restriction.
        /// </summary>
        public IEnumerable<Filter> GetFilter()
        {
            lock (collisionLock)
            {
                return database.Table<Filter>().Select(filter =>
                {
                    return filter;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Exact, case-sensitive Type match. For example, 'Color' does not match rows stored as
        /// 'color'.
        /// </summary>
        public IEnumerable<Filter> getFilterByType(string type)
        {
            lock (collisionLock)
            {
                return database.Table<Filter>()
                    .Where(filter => filter.Type == type)
                    .AsEnumerable();
            }
        }

        /// <summary>
        /// Returns the integer Id read after Insert.
        /// </summary>
        public int SaveFilter(Filter filter)
        {
            lock (collisionLock)
            {
                database.Insert(filter);
                return filter.Id;
            }
        }

        /// <summary>
        /// Inserts each item of Filters. The table is not cleared first.
        /// </summary>
        public void SaveAllFilters()
        {
            lock (collisionLock)
            {
                foreach (Filter item in Filters)
                {
                    database.Insert(item);
                }
            }
        }
        /// <summary>
        /// Removes every filter of one type in a single DELETE and keeps other types. Filters is
        /// not refreshed.
        /// </summary>
        public void DeleteAllFilterByType(string type)
        {
            lock (collisionLock)
            {
                database.Table<Filter>().Delete(filter => filter.Type == type);
            }
        }
        /// <summary>
        /// Clears every type at once, unlike DeleteAllFilterByType, and resets Filters to an empty
        /// collection.
        /// </summary>
        public void DeleteAllFilters()
        {
            lock (collisionLock)
            {
                database.DropTable<Filter>();
                database.CreateTable<Filter>();
            }
            Filters = null;
            Filters = new ObservableCollection<Filter>(database.Table<Filter>());
        }
        #endregion

        #region MenuLabels
        /// <summary>
        /// Returns the menu labels stored for one language value, matched exactly.
        /// </summary>
        public IEnumerable<MenuLabels> GetMenuLabelFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<MenuLabels>().Where(menuLabels => menuLabels.Language == lang).AsEnumerable();
            }
        }

        /// <summary>
        /// Inserts one label row and returns its Id as text.
        /// </summary>
        public String SaveMenuLabel(MenuLabels menuLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(menuLabelsInstance);
                return menuLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Clears labels for all languages and resets MenuLabels. DeleteMenuLabelsFromLanguage
        /// removes a single language instead.
        /// </summary>
        public void DeleteAllMenuLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<MenuLabels>();
                database.CreateTable<MenuLabels>();
            }
            MenuLabels = null;
            MenuLabels = new ObservableCollection<MenuLabels>(database.Table<MenuLabels>());
        }
        /// <summary>
        /// Reads the labels for lang, then deletes each one by Id with a separate lock per row.
        /// Other languages stay. It returns true even when lang had no rows.
        /// </summary>
        public bool DeleteMenuLabelsFromLanguage(string lang)
        {
            foreach (MenuLabels labels in GetMenuLabelFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<MenuLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region ProductPageLabels
        /// <summary>
        /// Exact Language match for product page labels.
        /// </summary>
        public IEnumerable<ProductPageLabels> GetProductPageLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<ProductPageLabels>().Where(productPageLabels => productPageLabels.Language == lang).AsEnumerable();
            }
        }

        /// <summary>
        /// Inserts one row and returns its Id as text.
        /// </summary>
        public String SaveProductPageLabel(ProductPageLabels productPageLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(productPageLabelsInstance);
                return productPageLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Removes product page labels for every language and resets the collection to empty.
        /// </summary>
        public void DeleteAllProductPageLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<ProductPageLabels>();
                database.CreateTable<ProductPageLabels>();
            }
            ProductPageLabels = null;
            ProductPageLabels = new ObservableCollection<ProductPageLabels>(database.Table<ProductPageLabels>());
        }
        /// <summary>
        /// Same read-then-delete-by-Id steps as DeleteMenuLabelsFromLanguage, applied to product
        /// page labels.
        /// </summary>
        public bool DeleteProductPageLabelsFromLanguage(string lang)
        {
            foreach (ProductPageLabels labels in GetProductPageLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<ProductPageLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region CountryPageLabels
        /// <summary>
        /// Exact Language match for country page labels.
        /// </summary>
        public IEnumerable<CountryPageLabels> GetCountryPageLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<CountryPageLabels>().Where(countryPageLabels => countryPageLabels.Language == lang).AsEnumerable();
            }
        }

        public String SaveCountryPageLabel(CountryPageLabels countryPageLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(countryPageLabelsInstance);
                return countryPageLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Drops and recreates the table, so labels for every language are gone.
        /// </summary>
        public void DeleteAllCountryPageLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<CountryPageLabels>();
                database.CreateTable<CountryPageLabels>();
            }
            CountryPageLabels = null;
            CountryPageLabels = new ObservableCollection<CountryPageLabels>(database.Table<CountryPageLabels>());
        }
        /// <summary>
        /// Deletes only lang's country page labels, one row per lock, and always returns true.
        /// </summary>
        public bool DeleteCountryPageLabelsFromLanguage(string lang)
        {
            foreach (CountryPageLabels labels in GetCountryPageLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<CountryPageLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region SupportPageLabels
        /// <summary>
        /// Exact Language match for support page labels.
        /// </summary>
        public IEnumerable<SupportPageLabels> GetSupportPageLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<SupportPageLabels>().Where(supportPageLabels => supportPageLabels.Language == lang).AsEnumerable();
            }
        }

        public String SaveSupportPageLabel(SupportPageLabels supportPageLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(supportPageLabelsInstance);
                return supportPageLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Clears support page labels for all languages and replaces the collection.
        /// </summary>
        public void DeleteAllSupportPageLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<SupportPageLabels>();
                database.CreateTable<SupportPageLabels>();
            }
            SupportPageLabels = null;
            SupportPageLabels = new ObservableCollection<SupportPageLabels>(database.Table<SupportPageLabels>());
        }
        /// <summary>
        /// Reads lang's support labels, then deletes each by Id. An unknown language deletes
        /// nothing.
        /// </summary>
        public bool DeleteSupportPageLabelsFromLanguage(string lang)
        {
            foreach (SupportPageLabels labels in GetSupportPageLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<SupportPageLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region DownloadPageLabels
        /// <summary>
        /// Exact Language match for download page labels.
        /// </summary>
        public IEnumerable<DownloadPageLabels> GetDownloadPageLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<DownloadPageLabels>().Where(downloadPageLabels => downloadPageLabels.Language == lang).AsEnumerable();
            }
        }

        public String SaveDownloadPageLabel(DownloadPageLabels downloadPageLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(downloadPageLabelsInstance);
                return downloadPageLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Empties the table for all languages and resets DownloadPageLabels.
        /// </summary>
        public void DeleteAllDownloadPageLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<DownloadPageLabels>();
                database.CreateTable<DownloadPageLabels>();
            }
            DownloadPageLabels = null;
            DownloadPageLabels = new ObservableCollection<DownloadPageLabels>(database.Table<DownloadPageLabels>());
        }
        /// <summary>
        /// Per-language delete, with one row per lock, and true whatever the count.
        /// </summary>
        public bool DeleteDownloadPageLabelsFromLanguage(string lang)
        {
            foreach (DownloadPageLabels labels in GetDownloadPageLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<DownloadPageLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region LoginLabels
        /// <summary>
        /// Exact Language match for login labels.
        /// </summary>
        public IEnumerable<LoginLabels> GetLoginLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<LoginLabels>().Where(loginLabels => loginLabels.Language == lang).AsEnumerable();
            }
        }

        public String SaveLoginLabel(LoginLabels loginLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(loginLabelsInstance);
                return loginLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Clears login labels for all languages.
        /// </summary>
        public void DeleteAllLoginLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<LoginLabels>();
                database.CreateTable<LoginLabels>();
            }
            LoginLabels = null;
            LoginLabels = new ObservableCollection<LoginLabels>(database.Table<LoginLabels>());
        }
        /// <summary>
        /// Removes lang's login labels row by row. Rows for other languages stay.
        /// </summary>
        public bool DeleteLoginLabelsFromLanguage(string lang)
        {
            foreach (LoginLabels labels in GetLoginLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<LoginLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region RecPassLabels
        /// <summary>
        /// Exact Language match for RecPassLabels rows.
        /// </summary>
        public IEnumerable<RecPassLabels> GetRecPassLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<RecPassLabels>().Where(recPassLabels => recPassLabels.Language == lang).AsEnumerable();
            }
        }

        public String SaveRecPassLabel(RecPassLabels recPassLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(recPassLabelsInstance);
                return recPassLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Drops and recreates the RecPassLabels table and resets its collection.
        /// </summary>
        public void DeleteAllRecPassLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<RecPassLabels>();
                database.CreateTable<RecPassLabels>();
            }
            RecPassLabels = null;
            RecPassLabels = new ObservableCollection<RecPassLabels>(database.Table<RecPassLabels>());
        }
        /// <summary>
        /// Deletes lang's RecPassLabels rows one Id at a time and returns true.
        /// </summary>
        public bool DeleteRecPassLabelsFromLanguage(string lang)
        {
            foreach (RecPassLabels labels in GetRecPassLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<RecPassLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region SignInLabels
        /// <summary>
        /// Exact Language match for SignInLabels rows.
        /// </summary>
        public IEnumerable<SignInLabels> GetSignInLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<SignInLabels>().Where(signInLabels => signInLabels.Language == lang).AsEnumerable();
            }
        }

        public String SaveSignInLabel(SignInLabels signInLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(signInLabelsInstance);
                return signInLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Clears SignInLabels for every language.
        /// </summary>
        public void DeleteAllSignInLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<SignInLabels>();
                database.CreateTable<SignInLabels>();
            }
            SignInLabels = null;
            SignInLabels = new ObservableCollection<SignInLabels>(database.Table<SignInLabels>());
        }
        /// <summary>
        /// Same per-language delete steps as the other label tables.
        /// </summary>
        public bool DeleteSignInLabelsFromLanguage(string lang)
        {
            foreach (SignInLabels labels in GetSignInLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<SignInLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region ProfileLabels
        /// <summary>
        /// Exact Language match for profile labels.
        /// </summary>
        public IEnumerable<ProfileLabels> GetProfileLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<ProfileLabels>().Where(profileLabels => profileLabels.Language == lang).AsEnumerable();
            }
        }

        public String SaveProfileLabel(ProfileLabels profileLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(profileLabelsInstance);
                return profileLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Empties ProfileLabels in the table and in memory.
        /// </summary>
        public void DeleteAllProfileLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<ProfileLabels>();
                database.CreateTable<ProfileLabels>();
            }
            ProfileLabels = null;
            ProfileLabels = new ObservableCollection<ProfileLabels>(database.Table<ProfileLabels>());
        }
        /// <summary>
        /// Deletes lang's profile labels by Id, one lock per row.
        /// </summary>
        public bool DeleteProfileLabelsFromLanguage(string lang)
        {
            foreach (ProfileLabels labels in GetProfileLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<ProfileLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region PrivacyLabels
        /// <summary>
        /// Exact Language match for privacy labels.
        /// </summary>
        public IEnumerable<PrivacyLabels> GetPrivacyLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<PrivacyLabels>().Where(privacyLabels => privacyLabels.Language == lang).AsEnumerable();
            }
        }

        public String SavePrivacyLabel(PrivacyLabels privacyLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(privacyLabelsInstance);
                return privacyLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Empties the PrivacyLabels table and replaces its collection.
        /// </summary>
        public void DeleteAllPrivacyPageLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<PrivacyLabels>();
                database.CreateTable<PrivacyLabels>();
            }
            PrivacyLabels = null;
            PrivacyLabels = new ObservableCollection<PrivacyLabels>(database.Table<PrivacyLabels>());
        }
        /// <summary>
        /// Per-language privacy label delete. It returns true even when no rows were found.
        /// </summary>
        public bool DeletePrivacyLabelsFromLanguage(string lang)
        {
            foreach (PrivacyLabels labels in GetPrivacyLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<PrivacyLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region FeedbackLabels
        /// <summary>
        /// Exact Language match for feedback labels.
        /// </summary>
        public IEnumerable<FeedbackLabels> GetFeedbackLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<FeedbackLabels>().Where(feedbackLabels => feedbackLabels.Language == lang).AsEnumerable();
            }
        }

        public String SaveFeedbackLabel(FeedbackLabels feedbackLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(feedbackLabelsInstance);
                return feedbackLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Clears feedback labels for every language.
        /// </summary>
        public void DeleteAllFeedbackLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<FeedbackLabels>();
                database.CreateTable<FeedbackLabels>();
            }
            FeedbackLabels = null;
            FeedbackLabels = new ObservableCollection<FeedbackLabels>(database.Table<FeedbackLabels>());
        }
        /// <summary>
        /// Removes lang's feedback labels one row at a time.
        /// </summary>
        public bool DeleteFeedbackLabelsFromLanguage(string lang)
        {
            foreach (FeedbackLabels labels in GetFeedbackLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<FeedbackLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region TourLabels
        /// <summary>
        /// Exact Language match for tour labels. The tour slides themselves are CarouselElement
        /// rows read by GetTourElementsFromLanguage.
        /// </summary>
        public IEnumerable<TourLabels> GetTourLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<TourLabels>().Where(tourLabelsInstance => tourLabelsInstance.Language == lang).AsEnumerable();
            }
        }

        public String SaveTourLabels(TourLabels tourLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(tourLabelsInstance);
                return tourLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Empties TourLabels in the table and replaces the collection.
        /// </summary>
        public void DeleteAllTourLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<TourLabels>();
                database.CreateTable<TourLabels>();
            }
            TourLabels = null;
            TourLabels = new ObservableCollection<TourLabels>(database.Table<TourLabels>());
        }
        /// <summary>
        /// Per-language tour label delete, one Id per lock.
        /// </summary>
        public bool DeleteTourLabelsFromLanguage(string lang)
        {
            foreach (TourLabels labels in GetTourLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<TourLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region UCLabels
        /// <summary>
        /// Exact Language match for UCLabels rows.
        /// </summary>
        public IEnumerable<UCLabels> GetUCLabelsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<UCLabels>().Where(ucLabelsInstance => ucLabelsInstance.Language == lang).AsEnumerable();
            }
        }

        public String SaveUCLabels(UCLabels ucLabelsInstance)
        {
            lock (collisionLock)
            {
                database.Insert(ucLabelsInstance);
                return ucLabelsInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Clears UCLabels for all languages.
        /// </summary>
        public void DeleteAllUCLabels()
        {
            lock (collisionLock)
            {
                database.DropTable<UCLabels>();
                database.CreateTable<UCLabels>();
            }
            UCLabels = null;
            UCLabels = new ObservableCollection<UCLabels>(database.Table<UCLabels>());
        }
        /// <summary>
        /// Removes lang's UCLabels rows by Id and returns true.
        /// </summary>
        public bool DeleteUCLabelsFromLanguage(string lang)
        {
            foreach (UCLabels labels in GetUCLabelsFromLanguage(lang))
            {
                var id = labels.Id;
                lock (collisionLock)
                {
                    database.Delete<UCLabels>(id);
                }
            }
            return true;
        }
        #endregion

        #region Scheme
        /// <summary>
        /// Matches on PartNumberRef, not PartNumber. Schemes link to a product through this field.
        /// </summary>
        public IEnumerable<Scheme> GetSchemesFromPN(string partNumber)
        {
            lock (collisionLock)
            {

                return database.Table<Scheme>().Where(scheme => scheme.PartNumberRef == partNumber).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns Id, which DeleteSchemesFromPN uses both as the SchemeRef of the versions and as
        /// the scheme key.
        /// </summary>
        public String SaveScheme(Scheme schemeInstance)
        {
            lock (collisionLock)
            {
                database.Insert(schemeInstance);
                return schemeInstance.Id;
            }
        }

        /// <summary>
        /// Cascades the same way as documents. For each scheme of the part, its SchemeVersion rows
        /// are deleted first, then the scheme. For example, 'P1' with schemes 'S1' and 'S2' removes
        /// S1's versions, S1, S2's versions, then S2.
        /// </summary>
        public bool DeleteSchemesFromPN(string partNumber)
        {
            foreach (Scheme scheme in GetSchemesFromPN(partNumber))
            {
                var id = scheme.Id;
                // Runs before the scheme delete. If it throws, the scheme is still present, and a
                // later call can find it again.
                DeleteSchemeVersionsFromSchemeRef(id);
                lock (collisionLock)
                {
                    database.Delete<Scheme>(id);
                }
            }
            return true;
        }
        #endregion

        #region SchemeVersion
        /// <summary>
        /// Lists the versions whose SchemeRef equals scheme_ref.
        /// </summary>
        public IEnumerable<SchemeVersion> GetSchemeVersionsFromSchemeRef(string scheme_ref)
        {
            lock (collisionLock)
            {

                return database.Table<SchemeVersion>().Where(schemeVersion => schemeVersion.SchemeRef == scheme_ref).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns Orig_name, the value later used as the key to delete this version.
        /// </summary>
        public String SaveSchemeVersion(SchemeVersion schemeVersionInstance)
        {
            lock (collisionLock)
            {
                database.Insert(schemeVersionInstance);
                return schemeVersionInstance.Orig_name;
            }
        }

        /// <summary>
        /// Finds versions by SchemeRef, then deletes each through its Orig_name key, one lock per
        /// row.
        /// </summary>
        public bool DeleteSchemeVersionsFromSchemeRef(string scheme_ref)
        {
            foreach (SchemeVersion version in GetSchemeVersionsFromSchemeRef(scheme_ref))
            {
                var id = version.Orig_name;
                lock (collisionLock)
                {
                    database.Delete<SchemeVersion>(id);
                }
            }
            return true;
        }
        #endregion

        #region CarouselElement
        /// <summary>
        /// The two Where calls become one SQL WHERE joined by AND. Rows must match lang exactly and
        /// have Type exactly 'Carousel'. Tour rows in the same table are excluded.
        /// </summary>
        public IEnumerable<CarouselElement> GetCarouselElementsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<CarouselElement>().Where(carouselElement => carouselElement.Language == lang)
                    .Where(carouselElement => carouselElement.Type == "Carousel")
                    .AsEnumerable();
            }
        }
        /// <summary>
        /// Same table as the carousel query, but with Type 'Tour'. Both kinds live in
        /// CarouselElement, told apart only by Type.
        /// </summary>
        public IEnumerable<CarouselElement> GetTourElementsFromLanguage(String lang)
        {
            lock (collisionLock)
            {
                return database.Table<CarouselElement>().Where(carouselElement => carouselElement.Language == lang)
                    .Where(carouselElement => carouselElement.Type == "Tour")
                    .AsEnumerable();
            }
        }

        /// <summary>
        /// Inserts one element of either type and returns its Id as text.
        /// </summary>
        public String SaveCarouselElement(CarouselElement carouselElementInstance)
        {
            lock (collisionLock)
            {
                database.Insert(carouselElementInstance);
                return carouselElementInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Despite 'All' in its name, it removes only the 'Carousel' rows for lang. For example,
        /// with 3 carousel and 2 tour rows in 'en', the 3 carousel rows go and the 2 tour rows
        /// stay, along with every other language.
        /// </summary>
        public bool DeleteAllCarouselElements(string lang)
        {
            foreach (CarouselElement element in GetCarouselElementsFromLanguage(lang))
            {
                var id = element.Id;
                lock (collisionLock)
                {
                    database.Delete<CarouselElement>(id);
                }
            }
            return true;
        }

        /// <summary>
        /// The mirror of DeleteAllCarouselElements: it removes lang's 'Tour' rows and keeps the
        /// carousel rows.
        /// </summary>
        public bool DeleteAllTourElements(string lang)
        {
            foreach (CarouselElement element in GetTourElementsFromLanguage(lang))
            {
                var id = element.Id;
                lock (collisionLock)
                {
                    database.Delete<CarouselElement>(id);
                }
            }
            return true;
        }
        #endregion

        #region UCDocument
        /// <summary>
        /// Returns every UCDocument row, in scan order.
        /// </summary>
        public IEnumerable<UCDocument> GetAllUCDocuments()
        {
            lock (collisionLock)
            {
                return database.Table<UCDocument>().Select(ucDocument =>
                {
                    return ucDocument;
                }).AsEnumerable();
            }
        }
        /// <summary>
        /// Returns the DocumentID of the inserted row. UCDocuments is not updated.
        /// </summary>
        public String SaveUCDocument(UCDocument documentInstance)
        {
            lock (collisionLock)
            {
                database.Insert(documentInstance);
                return documentInstance.DocumentID;
            }
        }

        /// <summary>
        /// Clears UCDocument only. UCFile rows that point at these documents are cleared separately
        /// by DeleteAllUCFiles.
        /// </summary>
        public void DeleteALLUCDocuments()
        {
            lock (collisionLock)
            {
                database.DropTable<UCDocument>();
                database.CreateTable<UCDocument>();
            }
            UCDocuments = null;
            UCDocuments = new ObservableCollection<UCDocument>(database.Table<UCDocument>());
        }
        #endregion

        #region UCFile
        /// <summary>
        /// Lists the UCFile rows whose DocRef matches, like GetFilesFromDoc does for File.
        /// </summary>
        public IEnumerable<UCFile> GetUCFilesFromDoc(string doc_ref)
        {
            lock (collisionLock)
            {

                return database.Table<UCFile>().Where(file => file.DocRef == doc_ref).AsEnumerable();

            }
        }

        public String SaveUCFile(UCFile fileInstance)
        {
            lock (collisionLock)
            {
                try
                {
                    database.Insert(fileInstance);
                }
                catch (Exception e)
                {

                }
                // Returns Doc_id from the object passed in, whether or not the row was written.
                return fileInstance.Doc_id;
            }
        }

        /// <summary>
        /// Empties the UCFile table and resets UCFiles to an empty collection.
        /// </summary>
        public void DeleteAllUCFiles()
        {
            lock (collisionLock)
            {
                database.DropTable<UCFile>();
                database.CreateTable<UCFile>();
            }
            UCFiles = null;
            UCFiles = new ObservableCollection<UCFile>(database.Table<UCFile>());
        }
        #endregion

        #region UCProduct
        /// <summary>
        /// Returns every UCProduct row unchanged.
        /// </summary>
        public IEnumerable<UCProduct> GetAllUCProducts()
        {
            lock (collisionLock)
            {
                return database.Table<UCProduct>().Select(product =>
                {
                    return product;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Inserts one row and returns its PartNumber.
        /// </summary>
        public String SaveUCProduct(UCProduct productInstance)
        {
            lock (collisionLock)
            {
                database.Insert(productInstance);
                return productInstance.PartNumber;
            }
        }

        /// <summary>
        /// Drops and recreates UCProduct, then replaces the collection with the empty fresh table.
        /// </summary>
        public void DeleteAllUCProducts()
        {
            lock (collisionLock)
            {
                database.DropTable<UCProduct>();
                database.CreateTable<UCProduct>();
            }
            UCProducts = null;
            UCProducts = new ObservableCollection<UCProduct>(database.Table<UCProduct>());
        }
        #endregion

        #region Software
        /// <summary>
        /// Returns every stored Software row.
        /// </summary>
        public IEnumerable<Software> GetAllSoftwares()
        {
            lock (collisionLock)
            {
                return database.Table<Software>().Select(software =>
                {
                    return software;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Returns SoftwareID, the value that SoftwareRelease rows carry in SoftwareId.
        /// </summary>
        public String SaveSoftware(Software softwareInstance)
        {
            lock (collisionLock)
            {
                database.Insert(softwareInstance);
                return softwareInstance.SoftwareID;
            }
        }

        /// <summary>
        /// Clears Software only. Releases are cleared by DeleteALLSoftwaresReleases.
        /// </summary>
        public void DeleteALLSoftwares()
        {
            lock (collisionLock)
            {
                database.DropTable<Software>();
                database.CreateTable<Software>();
            }
            Softwares = null;
            Softwares = new ObservableCollection<Software>(database.Table<Software>());
        }
        #endregion

        #region SoftwareRelease
        /// <summary>
        /// Returns only the releases whose SoftwareId equals swId. An unknown id gives an empty
        /// sequence.
        /// </summary>
        public IEnumerable<SoftwareRelease> GetAllSoftwareReleases(string swId)
        {
            lock (collisionLock)
            {
                return database.Table<SoftwareRelease>().Where(software_releases => software_releases.SoftwareId == swId).AsEnumerable();
            }
        }

        /// <summary>
        /// Inserts one release and returns its Id as text.
        /// </summary>
        public String SaveSoftwareRelease(SoftwareRelease softwareReleaseInstance)
        {
            lock (collisionLock)
            {
                database.Insert(softwareReleaseInstance);
                return softwareReleaseInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// Empties the release table for every software item and resets SoftwareReleases.
        /// </summary>
        public void DeleteALLSoftwaresReleases()
        {
            lock (collisionLock)
            {
                database.DropTable<SoftwareRelease>();
                database.CreateTable<SoftwareRelease>();
            }
            SoftwareReleases = null;
            SoftwareReleases = new ObservableCollection<SoftwareRelease>(database.Table<SoftwareRelease>());
        }
        #endregion

        #region IHub
        /// <summary>
        /// Returns every IHub row in scan order.
        /// </summary>
        public IEnumerable<IHub> GetAllIHubs()
        {
            lock (collisionLock)
            {
                return database.Table<IHub>().Select(ihub =>
                {
                    return ihub;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// The parameter type is written out in full. Returns the integer Id read after Insert.
        /// </summary>
        public int SaveIHub(Dalvato.renrelor.web.IHub iHubInstance)
        {
            lock (collisionLock)
            {
                database.Insert(iHubInstance);
                return iHubInstance.Id;
            }
        }

        /// <summary>
        /// Clears IHub only. Localize-info rows have their own DeleteAllIHubPreviewLocalizeInfo.
        /// </summary>
        public void DeleteALLIHubs()
        {
            lock (collisionLock)
            {
                database.DropTable<IHub>();
                database.CreateTable<IHub>();
            }
            IHubs = null;
            IHubs = new ObservableCollection<IHub>(database.Table<IHub>());
        }
        #endregion

        #region IHubLocalizeInfo
        /// <summary>
        /// Returns every IHubLocalizeInfo row, with no filter.
        /// </summary>
        public IEnumerable<IHubLocalizeInfo> GetIHubLocalizeInfo()
        {
            lock (collisionLock)
            {
                return database.Table<IHubLocalizeInfo>().Select(iHubLocalizeInfo =>
                {
                    return iHubLocalizeInfo;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Matches on the integer HubId, which links these rows to IHub Ids.
        /// </summary>
        public IEnumerable<IHubLocalizeInfo> GetIHubLocalizeInfoFromHubId(int hubId)
        {
            lock (collisionLock)
            {

                return database.Table<IHubLocalizeInfo>().Where(iHubPreviewLocalizeInfo => iHubPreviewLocalizeInfo.HubId == hubId).AsEnumerable();

            }
        }

        /// <summary>
        /// Inserts one localize-info row and returns its text Id.
        /// </summary>
        public string SaveIHubPreviewLocalizeInfo(IHubLocalizeInfo iHubPreviewLocalizeInfo)
        {
            lock (collisionLock)
            {
                database.Insert(iHubPreviewLocalizeInfo);
                return iHubPreviewLocalizeInfo.Id;
            }
        }

        /// <summary>
        /// Inserts each item of IHubLocalizeInfos under one lock, keeping existing rows.
        /// </summary>
        public void SaveAllIHubPreviewLocalizeInfos()
        {
            lock (collisionLock)
            {
                foreach (IHubLocalizeInfo item in IHubLocalizeInfos)
                {
                    database.Insert(item);
                }
            }
        }
        /// <summary>
        /// Empties IHubLocalizeInfo in the table and replaces the collection.
        /// </summary>
        public void DeleteAllIHubPreviewLocalizeInfo()
        {
            lock (collisionLock)
            {
                database.DropTable<IHubLocalizeInfo>();
                database.CreateTable<IHubLocalizeInfo>();
            }
            IHubLocalizeInfos = null;
            IHubLocalizeInfos = new ObservableCollection<IHubLocalizeInfo>(database.Table<IHubLocalizeInfo>());
        }
        #endregion

        #region UCDigitalAcademyPreview
        /// <summary>
        /// Returns every UC preview, with no filter.
        /// </summary>
        public IEnumerable<UCDigitalAcademyPreview> GetUCDigitalAcademyPreview()
        {
            lock (collisionLock)
            {
                return database.Table<UCDigitalAcademyPreview>().Select(ucDigitalAcademyPreview =>
                {
                    return ucDigitalAcademyPreview;
                }).AsEnumerable();
            }
        }
        /// <summary>
        /// With no argument, partnumber is null, and sqlite-net turns the equality into IS NULL, so
        /// only previews with no PartNumber come back.
        /// </summary>
        public IEnumerable<UCDigitalAcademyPreview> GetUCDigitalAcademyPreviewForPn(string partnumber = null)
        {
            lock (collisionLock)
            {

                return database.Table<UCDigitalAcademyPreview>().Where(ucDigitalAcademyPreview => ucDigitalAcademyPreview.PartNumber == partnumber).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns the integer Id read after Insert.
        /// </summary>
        public int SaveUCDigitalAcademyPreview(UCDigitalAcademyPreview ucDigitalAcademyPreview)
        {
            lock (collisionLock)
            {
                database.Insert(ucDigitalAcademyPreview);
                return ucDigitalAcademyPreview.Id;
            }
        }

        /// <summary>
        /// Inserts each item of UCDigitalAcademyPreviews without clearing the table.
        /// </summary>
        public void SaveAllUCDigitalAcademyPreviews()
        {
            lock (collisionLock)
            {
                foreach (UCDigitalAcademyPreview item in UCDigitalAcademyPreviews)
                {
                    database.Insert(item);
                }
            }
        }

        /// <summary>
        /// Clears the UC preview table and resets its collection. UC localize-info rows stay.
        /// </summary>
        public void DeleteAllUCDigitalAcademyPreview()
        {
            lock (collisionLock)
            {
                database.DropTable<UCDigitalAcademyPreview>();
                database.CreateTable<UCDigitalAcademyPreview>();
            }
            UCDigitalAcademyPreviews = null;
            UCDigitalAcademyPreviews = new ObservableCollection<UCDigitalAcademyPreview>(database.Table<UCDigitalAcademyPreview>());
        }
        /// <summary>
        /// One DELETE with a WHERE on PartNumber. UCDigitalAcademyPreviews is not refreshed.
        /// </summary>
        public void DeleteAllUCDigitalAcademyPreviewForPn(string partnumber)
        {
            lock (collisionLock)
            {
                database.Table<UCDigitalAcademyPreview>().Delete(ucDigitalAcademyPreview => ucDigitalAcademyPreview.PartNumber == partnumber);
            }
        }
        #endregion

        #region UCDigitalAcademyPreviewLocalizeInfo
        /// <summary>
        /// Returns every UC localize-info row in scan order.
        /// </summary>
        public IEnumerable<UCDigitalAcademyPreviewLocalizeInfo> GetUCDigitalAcademyPreviewLocalizeInfo()
        {
            lock (collisionLock)
            {
                return database.Table<UCDigitalAcademyPreviewLocalizeInfo>().Select(ucDigitalAcademyPreviewLocalizeInfo =>
                {
                    return ucDigitalAcademyPreviewLocalizeInfo;
                }).AsEnumerable();
            }
        }

        /// <summary>
        /// Matches on the integer PreviewId, which links these rows to UC preview Ids.
        /// </summary>
        public IEnumerable<UCDigitalAcademyPreviewLocalizeInfo> GetUCDigitalAcademyPreviewLocalizeInfoFromPreviewId(int previewId)
        {
            lock (collisionLock)
            {

                return database.Table<UCDigitalAcademyPreviewLocalizeInfo>().Where(ucDigitalAcademyPreviewLocalizeInfo => ucDigitalAcademyPreviewLocalizeInfo.PreviewId == previewId).AsEnumerable();

            }
        }

        /// <summary>
        /// Returns the text Id. DeleteAllUCDigitalAcademyPreviewLocalizeInfoForPn matches on its
        /// ending.
        /// </summary>
        public string SaveUCDigitalAcademyPreviewLocalizeInfo(UCDigitalAcademyPreviewLocalizeInfo ucDigitalAcademyPreviewLocalizeInfo)
        {
            lock (collisionLock)
            {
                database.Insert(ucDigitalAcademyPreviewLocalizeInfo);
                return ucDigitalAcademyPreviewLocalizeInfo.Id;
            }
        }

        /// <summary>
        /// Inserts each item of UCDigitalAcademyPreviewLocalizeInfos, keeping existing rows.
        /// </summary>
        public void SaveAllUCDigitalAcademyPreviewLocalizeInfos()
        {
            lock (collisionLock)
            {
                foreach (UCDigitalAcademyPreviewLocalizeInfo item in UCDigitalAcademyPreviewLocalizeInfos)
                {
                    database.Insert(item);
                }
            }
        }
        /// <summary>
        /// Same rule as the non-UC variant. "_" + partnumber is matched at the end of Id, so longer
        /// part numbers that start with this one are kept.
        /// </summary>
        public void DeleteAllUCDigitalAcademyPreviewLocalizeInfoForPn(string partnumber)
        {
            string partNumberFilter = "_" + partnumber;
            lock (collisionLock)
            {
                // Runs as one DELETE inside the lock. The in-memory collection is left as it was.
                database.Table<UCDigitalAcademyPreviewLocalizeInfo>().Delete((localizeInfo) => localizeInfo.Id.EndsWith(partNumberFilter));
            }
        }


        /// <summary>
        /// Empties the UC localize-info table and replaces its collection.
        /// </summary>
        public void DeleteAllUCDigitalAcademyPreviewLocalizeInfo()
        {
            lock (collisionLock)
            {
                database.DropTable<UCDigitalAcademyPreviewLocalizeInfo>();
                database.CreateTable<UCDigitalAcademyPreviewLocalizeInfo>();
            }
            UCDigitalAcademyPreviewLocalizeInfos = null;
            UCDigitalAcademyPreviewLocalizeInfos = new ObservableCollection<UCDigitalAcademyPreviewLocalizeInfo>(database.Table<UCDigitalAcademyPreviewLocalizeInfo>());
        }
        #endregion

        #region LastUpdates
        /// <summary>
        /// Adds a row rather than replacing one. Calling DeleteAllLastUpdates first keeps the table
        /// at a single row, which is then the row GetLastUpdates returns.
        /// </summary>
        public String SaveLastUpdates(LastUpdates lastUpdatesInstance)
        {
            lock (collisionLock)
            {
                database.Insert(lastUpdatesInstance);
                return lastUpdatesInstance.Id.ToString() ?? "";
            }
        }

        /// <summary>
        /// The identity Select walks the table, and First takes the first row of that scan. With no
        /// ORDER BY, which row that is is not fixed when several exist. An empty table makes First
        /// throw InvalidOperationException, so at least one SaveLastUpdates must come before this
        /// call.
        /// </summary>
        public LastUpdates GetLastUpdates()
        {
            lock (collisionLock)
            {
                return database.Table<LastUpdates>().Select(lastUpdates =>
                {
                    return lastUpdates;
                }).AsEnumerable().First();
            }
        }
        #endregion

        /// <summary>
        /// Empties the LastUpdates table. Until the next SaveLastUpdates, GetLastUpdates will
        /// throw.
        /// </summary>
        public void DeleteAllLastUpdates()
        {
            lock (collisionLock)
            {
                database.DropTable<LastUpdates>();
                database.CreateTable<LastUpdates>();
            }
            LastUpdates = null;
            LastUpdates = new ObservableCollection<LastUpdates>(database.Table<LastUpdates>());
        }
    }
}
