/*
 * Backs a dialog that creates or edits one organization. It keeps the record in a dictionary keyed
 * by upper-case column names, which the view binds to, instead of one property per field. The
 * opener sets Id (null for new) before Query runs. Query shows the save button only with the add
 * or update permission, turns a null Id into 0 and replaces Data with the row found by that id.
 * Save takes the id from Data rather than the Id property, picks add or update, checks the
 * required fields and posts JSON. Success sets DialogResult to true.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PAY.Client.Utils;
using PAY.Client.Models;
using PAY.Client.Views.Sys;



namespace PAY.Client.ViewModels.Sys
{
    public class OrganizationAddViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        private string _isHiddenSaveCommand;

        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set { _isHiddenSaveCommand = value; RaisePropertyChanged("IsHiddenSaveCommand"); }
        }

        private int? _id;

        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// Starts empty and is replaced wholesale by Query. Save reads fixed keys from it, and a
        /// missing key throws KeyNotFoundException, which Save's catch shows.
        /// </summary>
        private Dictionary<string, Object> _data= new Dictionary<string, object>();

        public Dictionary<string, Object> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        public OrganizationAddViewModel()
        {
            this.QueryCommand = new DelegateCommand(this.Query);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        public void Query()
        {
            try
            {
                // Starts collapsed on each call, so only a passing permission check shows the save
                // button.
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                if (!this.Id.HasValue)
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddOrganization")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                    // Replaces null with 0 so the lookup gets a concrete parameter. An ID of 0 in
                    // Data later sends Save down the add branch.
                    this.Id = 0;
                }
                else
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateOrganization")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                }
                var sql = @"
                            select
                                o.id,
	                            o.name,
	                            o.alias,
	                            o.type,
	                            o.address,
	                            o.contact,
                                o.status,
                                o.memo,
	                            o.phone
                            from
	                            t_organization o where o.id = ?";

                // Replaces the whole dictionary, so values typed into the previous Data are
                // discarded.
                this.Data = DataRequest.QueryDictionary(sql,new object[] {this.Id},true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

        }

        public void Save(Window win)
        {
            // A null Data makes Save return without a message and leaves the dialog open.
            if (this.Data == null)
            {
                return;
            }

            try
            {
                // Uses the ID held in Data, not the Id property. For example, Data["ID"] of 7
                // means update, while 0 or null means add.
                var id = Converter.Convert<int?>(this.Data["ID"]); 
                if (id == null || id <= 0)
                {
                    // The add payload has no Id and no Status, and Status is only required on
                    // update. Type is sent as a string.
                    var obj = new
                    {
                        Name = Converter.Convert<string>(this.Data["NAME"]),
                        Alias = Converter.Convert<string>(this.Data["ALIAS"]),
                        Type = Converter.Convert<string>(this.Data["TYPE"]),
                        Address = Converter.Convert<string>(this.Data["ADDRESS"]),
                        Contact = Converter.Convert<string>(this.Data["CONTACT"]),
                        Phone = Converter.Convert<string>(this.Data["PHONE"]),
                        Memo = Converter.Convert<string>(this.Data["MEMO"]),
                    };
                    if (String.IsNullOrWhiteSpace(obj.Name))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(obj.Type))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Types"));
                        return;
                    }
                    string postData = JsonConvert.SerializeObject(obj);
                    var result = DataRequest.Post<int?>("/organization/add", postData, 60000, true);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.AddSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        // Unlike the update branch for merchants, neither failure message here
                        // includes the server's message.
                        MessageBox.Show(Language.Get("Lang.AddFailed"));
                    }
                }
                else
                {
                    // Same fields as add, plus Id and Status. Status must be non-blank before
                    // posting.
                    var obj = new
                    {
                        Id = id,
                        Name = Converter.Convert<string>(this.Data["NAME"]),
                        Alias = Converter.Convert<string>(this.Data["ALIAS"]),
                        Type = Converter.Convert<string>(this.Data["TYPE"]),
                        Address = Converter.Convert<string>(this.Data["ADDRESS"]),
                        Contact = Converter.Convert<string>(this.Data["CONTACT"]),
                        Phone = Converter.Convert<string>(this.Data["PHONE"]),
                        Status = Converter.Convert<string>(this.Data["STATUS"]),
                        Memo = Converter.Convert<string>(this.Data["MEMO"]),
                    };
                    if (String.IsNullOrWhiteSpace(obj.Name))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(obj.Type))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Types"));
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(obj.Status))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.State"));
                        return;
                    }
                    string postData = JsonConvert.SerializeObject(obj);
                    var result = DataRequest.Post<int?>("/organization/update", postData, 60000, true);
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
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so the opener's ShowDialog returns false.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
