/*
 * Wraps a local SQLite file of photo assets, opened through ZKK in the constructor, and answers
 * three reads: an asset list, a string list and an asset count. The constructor picks the query
 * text by the version's major number before any query runs. The first read lazily loads the entity
 * table once and keeps the super value of up to three named entities, which are then formatted
 * into the asset and count queries. Static helpers turn a uid column of varying type into a Guid
 * or a string. Only an explicit Dispose() reaches database.I(); the finalizer does not.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Xml.Serialization;
namespace A
{
    internal class CameraDB : IDisposable
    {
        private Version version;
        private ZKK database;
        private string databasePath;
        private List<EntityInfo> entities;
        /// <summary>
        /// Filled by LoadEntities; each stays 0 when its entity name is absent or the file is
        /// missing, and that 0 is then formatted into the queries.
        /// </summary>
        private int primaryEntity;
        private int assetEntity;
        private int relatedEntity;
        private string entityQuery;
        private const string AssetColumns = "select DISTINCT asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, cast(ZDATECREATED as double) as createdtime, cast(ZMODIFICATIONDATE as double) as modifiedtime, ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration, ZORIGINALFILENAME as originfilename ";
        private const string AssetTables = " from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";
        /// <summary>
        /// Set by InitQueries; both asset queries are built from this one template, each with a
        /// different fragment.
        /// </summary>
        private string queryTemplate;
        private string assetQuery;
        private string modernAssetQuery;
        private string countQuery;
        private const string MetadataUuidQuery = "select Z_UUID from Z_METADATA where Z_VERSION = 1";
        /// <summary>
        /// InitQueries runs with the parameter before any field is set; the System.Data.SQLite
        /// arguments ask for tick-based dates of unspecified kind.
        /// </summary>
        public CameraDB(Version version, string path)
        {
            entityQuery = XDF.I(23599);
            InitQueries(version);
            this.version = version;
            databasePath = path;
            database = new ZKK(path, SQLiteDateFormats.Ticks, DateTimeKind.Unspecified);
        }
        ~CameraDB()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// With disposing false, as from the finalizer, nothing is released.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                database.I();
            }
        }
        /// <summary>
        /// Checks the file at databasePath on the local disk, not the open database object.
        /// </summary>
        public bool Exists
        {
            get
            {
                return File.Exists(databasePath);
            }
        }
        public string I()
        {
            return ReadUuid();
        }
        private string ReadUuid()
        {
            return database.I(XDF.I(19428));
        }
        /// <summary>
        /// Does its work at most once per instance, and only when the file exists; once entities is
        /// filled, later calls return at once. List.Find keeps the first matching row. The asset
        /// entity falls back to the alternate name only when the main asset name has no match.
        /// Example: rows matching only the alternate asset name and the related name set
        /// assetEntity and relatedEntity and leave primaryEntity at 0.
        /// </summary>
        private void LoadEntities()
        {
            if (Exists)
            {
                if (entities == null)
                {
                    entities = ReadEntities();
                    EntityInfo e = entities.Find(IsPrimaryEntity);
                    if (e != null)
                    {
                        primaryEntity = e.super;
                    }
                    e = entities.Find(IsAssetEntity);
                    if (e != null)
                    {
                        assetEntity = e.super;
                    }
                    else
                    {
                        e = entities.Find(IsAlternateAssetEntity);
                        if (e != null)
                        {
                            assetEntity = e.super;
                        }
                    }
                    e = entities.Find(IsRelatedEntity);
                    if (e != null)
                    {
                        relatedEntity = e.super;
                    }
                }
            }
        }
        private bool IsPrimaryEntity(EntityInfo entity)
        {
            return string.Equals(entity.name, XDF.I(19527), StringComparison.CurrentCultureIgnoreCase);
        }
        private bool IsAssetEntity(EntityInfo entity)
        {
            return string.Equals(entity.name, XDF.I(19538), StringComparison.CurrentCultureIgnoreCase);
        }
        private bool IsAlternateAssetEntity(EntityInfo entity)
        {
            return string.Equals(entity.name, XDF.I(19557), StringComparison.CurrentCultureIgnoreCase);
        }
        private bool IsRelatedEntity(EntityInfo entity)
        {
            return string.Equals(entity.name, XDF.I(19588), StringComparison.CurrentCultureIgnoreCase);
        }
        private List<EntityInfo> ReadEntities()
        {
            return database.I<EntityInfo>(entityQuery);
        }
        /// <summary>
        /// LoadEntities runs first so string.Format gets the current assetEntity and relatedEntity
        /// as arguments 0 and 1; major 8 and above uses modernAssetQuery.
        /// </summary>
        internal IList<PhotoInfo> wq()
        {
            LoadEntities();
            if (version.Major >= 8)
            {
                return database.I<PhotoInfo>(string.Format(modernAssetQuery, assetEntity, relatedEntity));
            }
            return database.I<PhotoInfo>(string.Format(assetQuery, assetEntity, relatedEntity));
        }
        /// <summary>
        /// The query takes no entity values, yet entities are still loaded first.
        /// </summary>
        internal IList<string> wr()
        {
            LoadEntities();
            return database.Z<string>(XDF.I(19599), CHF.I(0));
        }
        internal int ws()
        {
            LoadEntities();
            return database.Z(string.Format(countQuery, assetEntity, relatedEntity), CHF.I(0));
        }
        /// <summary>
        /// A byte array goes through COK.I, a string is parsed by the Guid constructor, which
        /// throws on malformed text, and a boxed Guid is unboxed. Null or any other type yields
        /// Guid.Empty.
        /// </summary>
        public static Guid I(object I)
        {
            if (I as byte[] != null)
            {
                return COK.I((byte[])I);
            }
            if (I as string != null)
            {
                return new Guid((string)I);
            }
            if (I as Guid? != null)
            {
                return (Guid)I;
            }
            return Guid.Empty;
        }
        /// <summary>
        /// A byte array passes through COK.I twice, a string comes back unchanged and a boxed Guid
        /// goes through COK.I. Null or any other type yields an empty string.
        /// </summary>
        public static string wt(object I)
        {
            if (I as byte[] != null)
            {
                return COK.I(COK.I((byte[])I));
            }
            if (I as string != null)
            {
                return (string)I;
            }
            if (I as Guid? != null)
            {
                return COK.I((Guid)I);
            }
            return string.Empty;
        }
        /// <summary>
        /// Both asset queries are built whatever the version, so wq only has to choose one; the
        /// count query does not depend on the version.
        /// </summary>
        private void InitQueries(Version version)
        {
            if (version.Major >= 8)
            {
                queryTemplate = XDF.I(19801);
            }
            else
            {
                queryTemplate = XDF.I(21203);
            }
            assetQuery = HEF.I(queryTemplate, XDF.I(22423));
            modernAssetQuery = HEF.I(queryTemplate, XDF.I(22745));
            countQuery = XDF.I(23067);
        }
        /// <summary>
        /// One row of the entity query; LoadEntities reads only name and super.
        /// </summary>
        private class EntityInfo
        {
            public int id;
            public string name;
            public int super;
            public int max;
        }
        internal class PhotoInfo
        {
            public int id;
            public object uid;
            public string title;
            public string filename;
            public string directory;
            public long filesize;
            public AssetKind kind;
            public double addedtime;
            public double createdtime;
            public double modifiedtime;
            public AssetType assetype;
            public int thumbnailIndex;
            public byte[] locationdata;
            public int width;
            public int height;
            public int complete;
            public double duration;
            public string originfilename;
            public int trashed;
            [XmlIgnore]
            public DateTime im;
            /// <summary>
            /// XmlIgnore keeps these DateTime views out of XML serialization, so only the double
            /// fields are stored there; each view reads through YNK.CB and writes through YNK.HB.
            /// </summary>
            [XmlIgnore]
            public DateTime I
            {
                get
                {
                    return YNK.CB(createdtime);
                }
                set
                {
                    createdtime = YNK.HB(value);
                }
            }
            [XmlIgnore]
            public DateTime Z
            {
                get
                {
                    return YNK.CB(modifiedtime);
                }
                set
                {
                    modifiedtime = YNK.HB(value);
                }
            }
            [XmlIgnore]
            public DateTime AB
            {
                get
                {
                    return YNK.CB(addedtime);
                }
                set
                {
                    addedtime = YNK.HB(value);
                }
            }
        }
        internal enum AssetKind
        {
            Photo = 0,
            Video = 1,
        }
        /// <summary>
        /// WriteAsset casts this value to ushort and writes it as a property.
        /// </summary>
        internal enum AssetType
        {
            None = 0,
            MyStream = 2,
            Camera = 3,
            ShareStream = 4,
            PhotoLib = 256,
        }
    }
}
