// Stand-in for the LonWorks resource file catalog (LCADRF32Lib): the catalog of a types folder is
// the list of resource file folders in its file ldrf.cat.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LCADRF32Lib
{
    public class LdrfCatalogClass
    {
        private const int DIR_NOT_FOUND = 1;
        private const int DIR_ALREADY_THERE = 15;

        private static readonly List<string> catalogs = new List<string>();

        public int OpenCatalog(string path, int mode, out int catalog)
        {
            catalog = 0;
            if (!Directory.Exists(path))
                return DIR_NOT_FOUND;
            catalogs.Add(Path.Combine(path, "ldrf.cat"));
            catalog = catalogs.Count;
            return 0;
        }

        public int CatalogAddDir(int catalog, string dir)
        {
            string file = catalogs[catalog - 1];
            if (!Directory.Exists(dir))
                return DIR_NOT_FOUND;
            if (File.Exists(file) && File.ReadAllLines(file).Contains(dir))
                return DIR_ALREADY_THERE;
            File.AppendAllLines(file, new[] { dir });
            return 0;
        }

        public int CatalogRefresh(int catalog)
        {
            return 0;
        }

        public int CloseCatalog(int catalog)
        {
            return 0;
        }
    }
}
