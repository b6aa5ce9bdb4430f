// Stand-in for Autodesk.RevitAddIns from RevitAddInUtility.dll, which ships with Revit (a CAD host
// program) and can't be had here. It holds only the members this project calls: one RevitProduct
// for each folder named by a year under <CommonApplicationData>\Autodesk\Revit\Addins.
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.RevitAddIns
{
    public class RevitProduct
    {
        /// <summary>
        /// Such as "Autodesk Revit 2018"
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The folder that holds Revit.exe
        /// </summary>
        public string InstallLocation { get; set; }
    }

    public static class RevitProductUtility
    {
        public static List<RevitProduct> GetAllInstalledRevitProducts()
        {
            List<RevitProduct> products = new List<RevitProduct>();
            string addinsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins");
            if (!Directory.Exists(addinsPath))
            {
                return products;
            }
            foreach (string directory in Directory.GetDirectories(addinsPath))
            {
                string year = Path.GetFileName(directory);
                int iYear;
                if (year.Length == 4 && int.TryParse(year, out iYear))
                {
                    RevitProduct product = new RevitProduct();
                    product.Name = "Autodesk Revit " + year;
                    product.InstallLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Autodesk", "Revit " + year);
                    products.Add(product);
                }
            }
            return products;
        }
    }
}
