using LiteDB;

namespace Soldevik
{
    //metadata class will be use to retrieve all key value pairs stored in the metadata lite db collection instance 
    public class MetaData
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public MetaData()
        {

        }
    }

    /// <summary>
    /// A key/value store kept in a LiteDB file. Keys are meant to be unique, and Insert enforces
    /// that.
    /// </summary>
    public class Database
    {

        private LiteDatabase LiteDB { get; set; }
        private ILiteCollection<MetaData> Collection { get; set; }

        public Database(string filePath)
        {
            LiteDB = new LiteDatabase(filePath);
            //add index to the key field of the Lite collection of metadata
            Collection = LiteDB.GetCollection<MetaData>("MetaData");
            // The index on Key keeps the lookups by key in Exists, Insert and Delete from scanning
            // the whole collection.
            Collection.EnsureIndex(x => x.Key);
        }

        //check if key value pair exists in the metadata lite collection instance
        //use key to search if a document with the corresponding key exists.
        public bool Exists(string key)
        {
            bool found = false;
            MetaData item = Collection.FindOne(x => x.Key == key);
            if (item != null)
            {
                found = true;
            }
            return found;
        }

        //method to insert or update name-value pairs in the Metadata collection instance 
        public void Insert(string key, string value)
        {
            // This is an upsert. Any documents already stored with the key are deleted and a
            // single one is written back, so duplicates collapse into one entry.
            MetaData doc = Collection.FindOne(x => x.Key == key);
            if (doc != null)
            {
                doc.Value = value;
                Collection.DeleteMany(x => x.Key == key);
                Collection.Insert(doc);
            }
            else
            {
                Collection.Insert(new MetaData() { Key = key, Value = value });
            }
        }

        //delete all keys from the Metadata collection instance 
        public void DeleteAll()
        {
            Collection.DeleteAll();
        }

        /// <summary>
        /// Returns true only if at least one document with the key was removed.
        /// </summary>
        public bool Delete(string key)
        {
            return Collection.DeleteMany(x => x.Key == key) > 0;
        }

        //dispose the Litedb database
        public void Dispose()
        {
            LiteDB.Dispose();
        }
    }
}
