/*
 * Holds one installed product as a checkable row for the uninstall list: its id, display name, the
 * local versions found for it, and a check flag. The flag's setter raises PropertyChanged so that
 * bound check boxes stay in step. The version label is built once in the constructor. Two static
 * helpers scan a whole list of rows so the window can tell whether none or all rows are ticked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using HWInstallProcess;

namespace TalnoRix
{
    public class UninstallProduct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Notify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int _iProductId = -1;
        public string _strProductName = "";
        public string _strVersion = ""; 
        public List<ClientVersionInfo> _oldVersions = null;
        private bool _bIsCheck = false;

        public UninstallProduct(int iProductId, string productName, List<ClientVersionInfo> oldVersions)
        {
            _iProductId = iProductId;
            _strProductName = productName;
            _oldVersions = oldVersions;

            if (oldVersions == null || oldVersions.Count < 1)
            {
                _strVersion = "";
            }
            else
            {
                // Only the first version is shown. For example, a first _version of "2.1" gives
                // "V2.1", and ProductShowName appends it straight to the name with no space.
                _strVersion = "V" + oldVersions[0]._version;
            }
        }

        public bool BIsCheck
        {
            get
            {
                return _bIsCheck;
            }
            set
            {
                _bIsCheck = value;
                this.Notify("BIsCheck");
            }
        }
        
        public string ProductShowName
        {
            get
            {
                return _strProductName + _strVersion;
            }
        }

        public static bool IsNoneSelect(List<UninstallProduct> listdata)
        {
            // Both helpers return true for an empty list, because FindIndex then returns -1.
            int idx = listdata.FindIndex(p => p.BIsCheck);

            if (idx == -1)
            {
                return true;
            }

            return false;
        }

        public static bool IsAllSelect(List<UninstallProduct> listdata)
        {
            int idx = listdata.FindIndex(p => p.BIsCheck == false);
            if (idx == -1)
            {
                return true;
            }

            return false;
        }
    }
}
