/*
 * Backs the role add/edit dialog. The opener sets Id, then Query loads that role's row into the
 * Data dictionary and decides whether the save button shows; Add sends Data back as a new or
 * updated role. Data is the shared state: the view edits its entries, and Add reads the ID, NAME,
 * DESCRIPTION and STATUS keys from it. Whether Add creates or updates depends on the ID read back
 * from Data, not on the Id property.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PAY.Client.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using static PAY.Client.Models.VisibilityModel;

namespace PAY.Client.ViewModels.Sys
{
    public class RolePermissionsAddViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }



        /// <summary>
        /// Holds COLLAPSED or VISIBLE. It is reset to COLLAPSED on each Query and becomes visible
        /// only if the user holds the add-role permission for a new role or the update-role
        /// permission for an existing one.
        /// </summary>
        private string _isHiddenSaveCommand;
        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set
            {
                _isHiddenSaveCommand = value;
                RaisePropertyChanged("IsHiddenSaveCommand");
            }
        }

        private int? _id;
        /// <summary>
        /// The list sets this before showing the dialog, with null for a new role. Query replaces
        /// null with 0.
        /// </summary>
        public int? Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Add looks up the keys ID, NAME, DESCRIPTION and STATUS here, so they must match the
        /// column names that DataRequest.QueryDictionary returns for the select below.
        /// </summary>
        private Dictionary<string, dynamic> _data = new Dictionary<string, dynamic>();
        public Dictionary<string, dynamic> Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        public RolePermissionsAddViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        public void Query()
        {
            try
            {
                this.IsHiddenSaveCommand = COLLAPSED;
                // For a new role, Id becomes 0 after the permission check, so the query below runs
                // with id 0. A second Query call on the same instance would then take the update
                // branch.
                if (!this.Id.HasValue)
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddRole")))
                    {
                        this.IsHiddenSaveCommand = VISIBLE;
                    }
                    Id = 0;
                }
                else
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateRole")))
                    {
                        this.IsHiddenSaveCommand = VISIBLE;
                    }
                }

                string sql = @"
                                select
	                                t.id,
	                                t.name,
	                                t.description,
	                                t.permission,
	                                t.status
                                from
	                                t_role t where t.id=?";
                // Binds Id to the single placeholder and replaces the whole Data dictionary with
                // the result.
                Data = DataRequest.QueryDictionary(sql, new object[] { Id });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // The exception is rethrown after the message is shown, so the caller also sees
                // the failure.
                throw;
            }
        }

        public void Add(Window win)
        {
            // When Data is null, nothing is validated or sent.
            if (Data == null)
            {
                return;
            }
            try
            {
                int? id = Converter.Convert<int?>(Data["ID"]);
                var parm = new
                {
                    id = Converter.Convert<int?>(Data["ID"]),
                    name = Converter.Convert<string>(Data["NAME"]),
                    description = Converter.Convert<string>(Data["DESCRIPTION"]),
                    status = Converter.Convert<int?>(Data["STATUS"]),
                };
                // A null, empty or whitespace name stops the save with a required-field message
                // before any request is made.
                if (string.IsNullOrWhiteSpace(parm.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RoleName"));
                    return;
                }
                // An ID that is null, zero or negative is treated as new and posted to /role/add.
                // Any positive ID goes to /role/update with the same payload shape, id included.
                if (id == null || id <= 0)
                {
                    string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(parm);
                    var ret = DataRequest.Post<int?>("/role/add", jsonData);
                    if (ret.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.AddSuccess"));
                        // Setting DialogResult closes the dialog and makes the opener's ShowDialog
                        // return true, which triggers the list's reload. On failure the dialog
                        // stays open for another try.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed"));
                    }
                }
                else
                {
                    if (parm.id == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RoleId"));
                        return;
                    }
                    string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(parm);
                    var ret = DataRequest.Post<int?>("/role/update", jsonData);
                    if (ret.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                    }
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 关闭对话框
        /// </summary>
        public void CloseWindown(Window win)
        {
            // Closes without setting DialogResult, so the opener's ShowDialog does not return true
            // and its list is not reloaded.
            win.Close();
        }
    }
}
