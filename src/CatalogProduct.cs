using System.Collections.Generic;

namespace DRATAVIO.Catalog
{
    /// <summary>
    /// One product as the catalog web site sends it.
    /// </summary>
    public class CatalogProduct
    {
        public bool valid;
        public string id;
        public string name;
        public string company;
        public string size;
        public string plant;
        public string pdf_url;
        public string filename;
        public Dictionary<string, string> parameters = new Dictionary<string, string>();
    }
}
