/*
 * Loads from the SQL file at a stored path as an asynchronous operation. Execute calls Load, which
 * opens the file with the IO that the shared iPhoneData prefers. The using block disposes the file
 * once the inner Load has returned its result.
 */
#region Using directives

using Dalnomex.Utilities;
using Dalnomex.GraphicsFx;
using Dalnomex.FileSystem;
using ZALRELIN.Collections;
using ZALRELIN.Device;

#endregion

namespace dalnoMex
{
    internal class iPhoneDatabase : AsyncOperation
    {
        iPhoneData	iData;
        string		itsPath;

        public iPhoneDatabase(iPhoneData data, string path)
        {
            iData		= data;
            itsPath		= path;
        }

        protected override bool Execute(object state)
        {
            return Load();
        }

        bool Load()
        {
            using (SqlFile file = SqlFile.Open(itsPath, iData.PreferedIO.IO))
            {
                return Load(file);
            }
        }

        bool Load(SqlFile file)
        {
            return true;
        }

    }
}
