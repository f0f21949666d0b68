/*
 * Loads one role's permission string, shows it as a tree of Perm items, and saves the ticked items
 * back to the server. Id must be set before QueryCommand runs, or Query returns without loading
 * anything. AnalysisData turns the PERMISSION column into Data. UpdateCommand walks Data to
 * rebuild a comma-separated code list and posts it with the Id.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using PAY.Client.Models;
using PAY.Client.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace PAY.Client.ViewModels.Sys
{
    public class SettingPermissionsViewModel : NotificationObject
    {
        #region 权限
        /// <summary>
        /// Top level of the permission tree: each item holds ChildrenData, and those items hold the
        /// PermissionListData entries that carry IsSelected and Code.
        /// </summary>
        private ObservableCollection<Perm> _data;
        private long? _id;
        #endregion
        #region Properites属性
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public ObservableCollection<Perm> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        #endregion
        #region ctor构造
        public SettingPermissionsViewModel()
        {
            Data = new ObservableCollection<Perm>();
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(Update);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }
        #endregion

        #region Action方法

        private void Query()
        {
            if (!this.Id.HasValue)
            {
                return;
            }
            // Reads just the ID and PERMISSION columns of the role whose ID equals Id;
            // QueryDictionary hands that row back as a column-to-value dictionary.
            string sql = @"
                                SELECT
	                                T .ID,
	                                T .PERMISSION
                                FROM
	                                T_ROLE T WHERE T.ID=" + this.Id + @"";
            Dictionary<string, dynamic> data = DataRequest.QueryDictionary(sql);
            AnalysisData(data);
        }

        private void AnalysisData(Dictionary<string, dynamic> data)
        {
            // A null PERMISSION column becomes an empty string, so GetAllpermissionDic2 always
            // receives a string rather than null.
            string per = Converter.Convert<string>(data["PERMISSION"] == null ? "" : data["PERMISSION"].ToString());
            // Replacing Data raises its change notification, so the view rebinds to the new tree
            // that GetPermission later reads.
            Data = PermissionListUtil.GetAllpermissionDic2(per);
        }

        private void Update(Window win)
        {
            try
            {
                string per = GetPermission();
                // The anonymous object serializes with its member names, giving JSON with Id and
                // Permission properties.
                var data = new { Id, Permission = per };
                string json = JsonConvert.SerializeObject(data);
                Result<int?> result = DataRequest.Post<int?>("/role/updateRolePermission", json, 60000, true);
                // Only a Status of exactly "success" counts as saved; anything else leaves the
                // window open with a failure message.
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Walks all three levels of Data and joins the Code of every selected leaf with commas; a
        /// null or empty Data, or no selection, yields an empty string.
        /// </summary>
        private string GetPermission()
        {
            string permission = "";
            if (this.Data == null || this.Data.Count == 0)
            {
                return permission;
            }
            foreach (var item in this.Data)
            {
                if (item.ChildrenData == null || item.ChildrenData.Count == 0)
                {
                    continue;
                }
                foreach (var children in item.ChildrenData)
                {
                    if (children.PermissionListData == null || children.PermissionListData.Count == 0)
                    {
                        continue;
                    }
                    foreach (var per in children.PermissionListData)
                    {
                        if (per.IsSelected)
                        {
                            // Each code is written with a leading comma, e.g. codes p1 and p2 give
                            // ",p1,p2".
                            permission += "," + per.Code;
                        }
                    }
                }
            }
            if (permission.Length == 0)
            {
                return permission;
            }
            // Drops the first comma, turning ",p1,p2" into "p1,p2"; the length check above keeps
            // Substring(1) from running on an empty string, where it would throw.
            return permission.Substring(1);
        }

        private void Cancel(Window win)
        {
            win.DialogResult = false;
        }
        #endregion
    }
}
