/*
 * Shows a contacts browser: an organization tree fetched from the server, a clickable department
 * path, per-department contact pages cached by department id, server-side search with paging, and
 * a list of selected contacts that can be called or invited. Server calls run on worker tasks
 * started with Task.Factory.StartNew, and their results are posted back with
 * Dispatcher.BeginInvoke to UI methods that fill ObservableCollections bound to the list boxes.
 * CurrentDepartment, OrganizationStructureTree, the flat Departments list, CachedContactListData
 * and SelectedContactCollection are shared by the load, navigation and selection code.
 * IControlBase.Init starts the first load, and the tree must be built before the path bar and the
 * department list can be shown. What starting a call does depends on CallBtnOperateMode_,
 * App.InMeetingProcess and App.AccountType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using System.Threading.Tasks;
using NLog;
using SydaTia.Models.Response;
using SydaTia.ViewModels;
using FenreVio;

namespace SydaTia.Controls
{
    #region 部门信息

    /// <summary>
    /// 带部门路径的组织结构
    /// </summary>
    class Department
    {
        /// <summary>
        /// 部门ID
        /// </summary>
        public uint Id { get; set; }
        /// <summary>
        /// 部门名字
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 上级部门ID
        /// </summary>
        public uint ParentId { get; set; }
    }

    #endregion
    /// <summary>
    /// Interaction logic for Contacts.xaml
    /// </summary>
    public partial class Contacts : UserControl, IControlBase
    {
        /// <summary>
        /// 联系人列表项操作模式
        /// </summary>
        public enum ContactListBoxMode
        {
            /// <summary>
            /// 单选模式，点击即是选中，并发起呼叫。
            /// </summary>
            CallSingle,

            /// <summary>
            /// 多选模式，选中后需要通过右下角的“呼叫按钮”确认。
            /// </summary>
            MultiSelect
        }

        /// <summary>
        /// 联系人 呼叫按钮 操作模式
        /// </summary>
        public enum ContactCallBtnOperateMode
        {
            /// <summary>
            /// 会议呼叫，呼叫联系人参加会议
            /// </summary>
            MeetingCall,

            /// <summary>
            /// 邀请加入会议，邀请联系人加入正在进行的会议。
            /// </summary>
            InviteToJoin
        }

        /// <summary>
        /// 联系人呼叫按钮操作模式
        /// </summary>
        private ContactCallBtnOperateMode CallBtnOperateMode_ = ContactCallBtnOperateMode.MeetingCall;

        /// <summary>
        /// 缓存的部门组织结构，对应服务器返回的数据。
        /// </summary>
        List<Department> Departments = new List<Department>();

        /// <summary>
        /// 各个首字母的颜色
        /// </summary>
        SolidColorBrush[] firstLetterBackgroundColors;

        /// <summary>
        /// 通讯录列表正在加载
        /// </summary>
        bool IsLoadingContacts_ = false;

        /// <summary>
        /// 正在搜索通讯录
        /// </summary>
        bool IsInSearchingForContacts_ = false;

        /// <summary>
        /// 会议室预定列表
        /// </summary>
        List<RoomCapacityModel> RoomsCapacityList = null;

        /// <summary>
        /// 部门列表组织结构树。
        /// </summary>
        OrganizationStructure OrganizationStructureTree = null;

        /// <summary>
        /// 当前选中的部门
        /// </summary>
        OrganizationStructure CurrentDepartment = null;

        /// <summary>
        /// 起始部门ID
        /// </summary>
        private const uint kRootDepartmentId = 0;

        /// <summary>
        /// 通讯录列表缓存数据
        /// </summary>
        class ContactCacheData
        {
            /// <summary>
            /// 已经缓存页数
            /// </summary>
            public uint CachedPages;
            /// <summary>
            /// 总页数
            /// </summary>
            public uint TotalPages;
            /// <summary>
            /// 联系人列表
            /// </summary>
            public List<ContactsItemModel> ContactList;
        }
        /// <summary>
        /// 部门 缓存数据
        /// </summary>
        Dictionary<uint, ContactCacheData> CachedContactListData = new Dictionary<uint, ContactCacheData>();

        /// <summary>
        /// 搜索结果当前页数
        /// </summary>
        uint SearchResultCurrentPageIndex = 0;

        /// <summary>
        /// 搜索结果总页数
        /// </summary>
        uint SearchResultTotalPages = 0;

        /// <summary>
        /// 联系人列表操作模式。
        /// </summary>
        private ContactListBoxMode ContactsListBoxOperateMode_ = ContactListBoxMode.CallSingle;

        /// <summary>
        /// 联系人列表
        /// </summary>
        private ObservableCollection<ContactsListItemModel> ContactCollection;

        /// <summary>
        /// 通讯录搜索结果列表
        /// </summary>
        private ObservableCollection<ContactsListItemModel> ContactCollectionForSearch;

        /// <summary>
        /// 已选者联系人列表
        /// </summary>
        private ObservableCollection<ContactsListItemModel> SelectedContactCollection;

        /// <summary>
        /// Accid 和 Avatar 的类型
        /// </summary>
        struct ContactAvatar
        {
            /// <summary>
            /// 用户Accid
            /// </summary>
            public string Accid { get; set; }
            /// <summary>
            /// 用户头像图片数据
            /// </summary>
            public byte[] ImageData { get; set; }
        }

        /// <summary>
        /// 包含头像的联系人列表。
        /// </summary>
        List<ContactsItemModel> ContactsHasAvatar = new List<ContactsItemModel>();

        /// <summary>
        /// 是否允许在会议进行中发起呼叫。
        /// </summary>
        private bool EnableCallWhenInMeeting_;

        /// <summary>
        /// 上次开始搜索的文本，搜索显示结果可能要加载多页。
        /// </summary>
        string LastSearchText = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Contacts()
        {
            // InitializeComponent must run first because the named XAML elements used below stay
            // null until it runs. The colour brushes must also exist before any list-building
            // method indexes firstLetterBackgroundColors.
            InitializeComponent();
            InitializeFirstLetterColors();

            // 联系人列表
            ContactCollection = new ObservableCollection<ContactsListItemModel>();
            // The list box is bound to this collection instance once, so later Add and Clear calls
            // update it directly. Replacing the field with a new collection would leave the list
            // box showing the old one.
            listBoxContacts.ItemsSource = ContactCollection;

            // 联系人搜索结果列表
            ContactCollectionForSearch = new ObservableCollection<ContactsListItemModel>();
            listBoxContactsForSearch.ItemsSource = ContactCollectionForSearch;

            // 已选中的呼叫列表
            SelectedContactCollection = new ObservableCollection<ContactsListItemModel>();
            // The selected list holds copies made from the rows of the other two lists. The check
            // marks on displayed rows are therefore kept in step separately, by ImAccid, through
            // the SetItemSelectedState helpers.
            listBoxContactsToCall.ItemsSource = SelectedContactCollection;

            // 加载通讯录列表 async data load
            IsLoadingContacts_ = false;
        }

        /// <summary>
        /// Decides what btnStartCall_Click does and which limit ContactItemMaskButton_Click
        /// applies. InviteToJoin sends invitations and is checked against SelectLimit. MeetingCall
        /// starts or extends a call and is checked against room capacity.
        /// </summary>
        public void SetCallBtnOperateMode(ContactCallBtnOperateMode mode)
        {
            CallBtnOperateMode_ = mode;
        }

        /// <summary>
        /// 初始化首字母的背景色
        /// </summary>
        void InitializeFirstLetterColors()
        {
            // The array must keep eight entries, because every list builder picks its brush with
            // index % 8. For example, the tenth row added in a batch (index 9) gets brush 1.
            firstLetterBackgroundColors = new SolidColorBrush[8];
            firstLetterBackgroundColors[0] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(183, 154, 237));
            firstLetterBackgroundColors[1] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(134, 203, 127));
            firstLetterBackgroundColors[2] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(247, 129, 133));
            firstLetterBackgroundColors[3] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(113, 186, 248));
            firstLetterBackgroundColors[4] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(188, 217, 101));
            firstLetterBackgroundColors[5] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(229, 132, 210));
            firstLetterBackgroundColors[6] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(109, 199, 205));
            firstLetterBackgroundColors[7] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 198, 116));
        }

        /// <summary>
        /// 正在加载联系人
        /// </summary>
        private bool IsLoadingContacts
        {
            get
            {
                return IsLoadingContacts_;
            }
            // Setting the flag also shows or hides the loading spinner, so it must be set on the
            // UI thread. Hidden keeps the spinner's layout space reserved. The flag is cleared by
            // AddContactDataToCurrentDepartmentListUI or by HandleLoadContactsException.
            set
            {
                IsLoadingContacts_ = value;
                if (IsLoadingContacts_)
                {
                    LoadingDataSign.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    LoadingDataSign.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// 正在根据条件搜索联系人
        /// </summary>
        private bool IsInSearchingForContacts
        {
            get
            {
                return IsInSearchingForContacts_;
            }
            // Works like IsLoadingContacts but drives the search spinner. It is set true when a
            // search or load-more request starts, and set false when results arrive or the search
            // fails.
            set
            {
                IsInSearchingForContacts_ = value;
                if (IsInSearchingForContacts_)
                {
                    SearchingContactsSign.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SearchingContactsSign.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 连接已完成之后的初始化
        /// </summary>
        void IControlBase.Init()
        {
            // Loads only when IM is supported, no load is running and nothing is cached yet.
            // Repeated Init calls after a successful fetch therefore do nothing, and the refresh
            // button is the way to reload. If the first fetch failed, the cache is still empty and
            // the next Init tries again.
            if (App.SupportIM && !IsLoadingContacts && CachedContactListData.Count == 0)
            {
                LoadContactListInRootDepartment();
            }
        }

        private void LoadContactListInRootDepartment()
        {
            // Set on the calling UI thread before the task starts, so the spinner is visible while
            // the tree and the first page are fetched.
            IsLoadingContacts = true;

            // The worker writes RoomsCapacityList, OrganizationStructureTree, Departments and
            // CurrentDepartment. Only after those writes does it queue the UI update, so
            // UpdateContactListInRootDepartment sees the finished tree.
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // 加载可更改会议室的信息
                        if (RoomsCapacityList == null && App.AccountType == SydaTia.ViewModels.AccountType.Shared)
                        {
                            // Room availability is fetched only for Shared accounts and only once
                            // per control instance. ContactItemMaskButton_Click later takes the
                            // capacity of the last entry as the room size before a meeting starts.
                            RoomsCapacityList = App.ConferenceService.GetMeetingRoomsAvailability(DateTime.Now, 15, 0);
                        }

                        // 加载部门列表，更新的时候会重新获取部门组织架构
                        List<OrganizationStructure> organizations = RalbeVikWebAPI.GetOrganizationStructure();
                        // Only the first returned element is used, as the tree root. If the list
                        // is null or empty, the tree and the current department are cleared, and
                        // the root contact list is loaded without a path bar.
                        if (organizations != null && organizations.Count > 0)
                        {
                            OrganizationStructureTree = organizations[0];
                            // 将服务器返回的组织结构数据转换为数组，方便后续根据Id寻找部门名称
                            Departments.Clear();
                            // Departments is cleared and rebuilt from the new tree so that
                            // GetDepartmentNameByID matches the current server data rather than
                            // older entries.
                            ConvertOrganizationStructureTreeToArray(OrganizationStructureTree);

                            // 默认是显示根部门
                            CurrentDepartment = OrganizationStructureTree;
                        }
                        else
                        {
                            OrganizationStructureTree = null;
                            CurrentDepartment = null;
                        }

                        // 根部门信息及联系人加载到客户端显示
                        Dispatcher.BeginInvoke(new Action(UpdateContactListInRootDepartment));
                    }
                    catch (Exception exp)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error(exp);

                        // Failures are logged on the worker. The UI is then told to clear the
                        // spinner and show a brief tip.
                        Dispatcher.BeginInvoke(new Action<Exception>(HandleLoadContactsException), exp);
                    }
                });
        }

        private void UpdateContactListInRootDepartment()
        {
            // Rebuilds both the path bar and the list from scratch, so stale buttons or rows from
            // a previous tree cannot remain.
            ClearDepartmentPath();
            ContactCollection.Clear();
            if (CurrentDepartment != null)
            {
                // 获取联系人，有的时候能够找到部门，但是该部门下为0，返回的联系人个数也是0，所以这里没有用完整的寻找返回法找到路径。
                DepartmentPathToolContainer.Visibility = System.Windows.Visibility.Visible;
                Stack<Department> path = new Stack<Department>();
                // The depth-first search pushes each department it visits and pops dead ends. On
                // success, path holds the chain from the root (at the bottom) to the user's own
                // department (on top).
                if (FindDepartmentInOrganizationTreeByDepth(OrganizationStructureTree, App.MyDepartmentId, path))
                {
                    NLog.LogManager.GetCurrentClassLogger().Error("didn't find my department:" + App.MyDepartmentId + ".");

                    // 从path中反序取出部门，添加到路径，返回的Stack, First 元素是孩子，Last的元素是根部门
                    if (path.Count > 0)
                    {
                        // ToArray returns the stack top first, for example [B, A, Root] for the
                        // chain Root to A to B. Pushing that array into a new stack puts Root on
                        // top. Enumerating reversePath then yields Root, A, B, so the path buttons
                        // read from the root down to the user's department.
                        Stack<Department> reversePath = new Stack<Department>(path.ToArray());
                        foreach (var department in reversePath)
                        {
                            AddToDepartmentPath(department.Name, department.Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }

                        // 选择第一个部门，一般是我的部门
                        CurrentDepartment = FindDepartmentById(OrganizationStructureTree, reversePath.Last().Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    // 是根目录，我的部门代码有误时可能发生
                    AddToDepartmentPath(CurrentDepartment.DeptName, CurrentDepartment.Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                // Sub-department rows are added first. The contacts arrive asynchronously later
                // and are appended after them.
                AddChildDepartmentToContactListUI();
                // The first fetch asks for page 0. The cache records that first fetch as one
                // cached page, so the next load-more request asks for page 2.
                GetContactListDataFromServer(CurrentDepartment.Id, 0);
            }
            else
            {
                DepartmentPathToolContainer.Visibility = System.Windows.Visibility.Collapsed;
                // Without a tree, contacts are fetched for kRootDepartmentId and the path bar is
                // collapsed.
                GetContactListDataFromServer(kRootDepartmentId, 0);
            }
        }

        /// <summary>
        /// 获取联系人的参数
        /// </summary>
        class GetContactTaskParam
        {
            /// <summary>
            /// Plain holder for the task state, so the worker does not read the method's parameters
            /// through a closure.
            /// </summary>
            public uint DeptId;
            public uint PageIndex;

            public GetContactTaskParam()
            { }
        }
        /// <summary>
        /// 从服务器获取联系人列表
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="pageIndex"></param>
        private void GetContactListDataFromServer(uint deptId, uint pageIndex)
        {
            GetContactTaskParam param = new GetContactTaskParam()
            {
                DeptId = deptId,
                PageIndex = pageIndex
            };

            Task.Factory.StartNew((object p) =>
            {
                try
                {
                    GetContactTaskParam gcParam = p as GetContactTaskParam;

                    // 获取下页数据
                    ContactListModel contactListModel = RalbeVikWebAPI.GetContactsByDeptId(gcParam.DeptId.ToString(), gcParam.PageIndex);
                    // 加载的是这个页面的数据
                    if (contactListModel != null && contactListModel.Data != null)
                    {
                        // A page is appended only when it directly follows the cached ones. For
                        // example, with 1 page cached, load more requests page 2, 1 == 2 - 1, so
                        // the data is appended and CachedPages takes the server's CurrentPage. For
                        // a repeated page 0 request on an existing entry, 0 - 1 wraps around in
                        // uint, the match fails, and only a mismatch is logged.
                        if (CachedContactListData.ContainsKey(gcParam.DeptId))
                        {
                            // 缓存的数据可能是过期数据，缓存的页数不同
                            if (CachedContactListData[gcParam.DeptId].CachedPages == gcParam.PageIndex - 1)
                            {
                                CachedContactListData[gcParam.DeptId].CachedPages = contactListModel.CurrentPage;
                                CachedContactListData[gcParam.DeptId].TotalPages = contactListModel.TotalPages;
                                CachedContactListData[gcParam.DeptId].ContactList.AddRange(contactListModel.Data);
                            }
                            else
                            {
                                string errorMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "cached data page index mismatch, {0}:{1}.", CachedContactListData[gcParam.DeptId].CachedPages, gcParam.PageIndex);
                                NLog.LogManager.GetCurrentClassLogger().Error(errorMessage);
                            }
                        }
                        else
                        {
                            // A new entry is stored with CachedPages set to 1 and the returned
                            // list stored as the entry's ContactList. Later pages are appended to
                            // that same list.
                            ContactCacheData data = new ContactCacheData()
                            {
                                CachedPages = 1,
                                TotalPages = contactListModel.TotalPages,
                                ContactList = contactListModel.Data
                            };
                            CachedContactListData[gcParam.DeptId] = data;
                        }
                    }

                    // 将数据显示在界面上
                    Dispatcher.BeginInvoke(new Action<ContactListModel>(AddContactDataToCurrentDepartmentListUI), contactListModel);
                }
                catch (Exception exp)
                {
                    NLog.LogManager.GetCurrentClassLogger().Error(exp);

                    Dispatcher.BeginInvoke(new Action<Exception>(HandleLoadContactsException), exp);
                }
            }, param);
        }

        private void HandleLoadContactsException(Exception exception)
        {
            // Clears the spinner so the refresh button, which ignores clicks while loading, works
            // again. The user sees the failure only as a brief tip.
            IsLoadingContacts = false;
            var message = TryFindResource("Contacts_GetContactsFromServerException").ToString();
            ShowFloatTips(message);
        }

        private void AddChildDepartmentToContactListUI()
        {
            // 添加子部门
            if (CurrentDepartment != null)
            {
                // Each child becomes a folder-like row with its mask button always visible. Its
                // DepartmentId string is what ContactItemMaskButton_Click uses to navigate into
                // it.
                foreach (var subDepeartment in CurrentDepartment.Children)
                {
                    ContactCollection.Add(new ContactsListItemModel()
                    {
                        ContactName = subDepeartment.DeptName,
                        IsSelected = false,
                        IsDepartment = true,
                        ItemMaskBtnVisibility = System.Windows.Visibility.Visible,
                        CallThisUserBtnVisibility = System.Windows.Visibility.Hidden,
                        DeleteThisUserBtnVisibility = System.Windows.Visibility.Hidden,
                        DepartmentId = subDepeartment.Id.ToString()
                    });
                }
            }
        }

        private void DisplayDepartmentContactList()
        {
            // 清空列表
            ContactCollection.Clear();

            if (CurrentDepartment != null)
            {
                AddChildDepartmentToContactListUI();

                // 添加联系人
                uint deptId = CurrentDepartment.Id;
                // On a cache hit, all cached pages are replayed as one model with CurrentPage set
                // to CachedPages. The load-more button visibility then matches what is already
                // cached.
                if (CachedContactListData.ContainsKey(deptId) && CachedContactListData[deptId].ContactList != null)
                {
                    List<ContactsItemModel> cachedData = CachedContactListData[deptId].ContactList;
                    ContactListModel model = new ContactListModel()
                    {
                        CurrentPage = CachedContactListData[deptId].CachedPages,
                        TotalPages = CachedContactListData[deptId].TotalPages,
                        TotolContacts = (uint)cachedData.Count,
                        Data = cachedData
                    };
                    AddContactDataToCurrentDepartmentListUI(model);
                }
                else
                {
                    // On a cache miss, page 0 is fetched in the background, and the spinner shows
                    // until the page arrives.
                    IsLoadingContacts = true;

                    GetContactListDataFromServer(CurrentDepartment.Id, 0);
                }
            }
        }

        private void AddContactDataToCurrentDepartmentListUI(ContactListModel contactList)
        {
            // Cleared before the null check, so an empty or failed page still hides the spinner.
            IsLoadingContacts = false;

            // In single-call mode the selection mask is hidden and a call button appears on hover
            // instead. In multi-select mode the mask toggles selection.
            Visibility buttonVisibility = (ContactsListBoxOperateMode == ContactListBoxMode.CallSingle) ? Visibility.Hidden : Visibility.Visible;

            if (contactList == null || contactList.Data == null)
            {
                return;
            }

            int index = 0;
            var signOfMe = TryFindResource("Contacts_SignOfMe").ToString();
            foreach (var contacts in contactList.Data)
            {
                string name = contacts.NickName;

                if (contacts.ImAccid == App.IMAccount)
                {
                    name += signOfMe;
                }

                // Filtering applies only when a tree exists. A contact is kept when its DeptId
                // matches the current department, or when its DeptId is empty and the current
                // department is the root. For example, viewing department 7 keeps "7" and drops
                // "12" and "". Viewing the root keeps "".
                if (CurrentDepartment != null && OrganizationStructureTree != null)
                {
                    // 按照部门查找时，根部门的deptid为NULL，返回个人。
                    if (string.IsNullOrEmpty(contacts.DeptId))
                    {
                        if (CurrentDepartment.Id != OrganizationStructureTree.Id)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (contacts.DeptId != CurrentDepartment.Id.ToString())
                        {
                            continue;
                        }
                    }
                }

                // The index grows only for rows that pass the filter, so colours cycle over the
                // visible rows. The count restarts at 0 for each page.
                int firstLetterBackgroundIndex = index % 8;
                index++;
                uint departmentId = 0;
                // An empty or non-numeric DeptId becomes 0. The department name is then that of a
                // department with Id 0 in Departments, or empty if there is none.
                if (!uint.TryParse(contacts.DeptId, out departmentId))
                {
                    departmentId = 0;
                }
                ContactCollection.Add(new ContactsListItemModel()
                {
                    ImAccid = contacts.ImAccid,
                    ContactName = name,
                    DepartmentName = GetDepartmentNameByID(departmentId),
                    FirstLetterBackground = firstLetterBackgroundColors[firstLetterBackgroundIndex],
                    IsSelected = IsItemSelected(contacts.ImAccid),
                    IsDepartment = false,
                    ItemMaskBtnVisibility = buttonVisibility,
                    CallThisUserBtnVisibility = System.Windows.Visibility.Hidden,
                    DeleteThisUserBtnVisibility = System.Windows.Visibility.Hidden,
                    DepartmentId = contacts.DeptId,
                    UserId = contacts.UserId
                });

                if (!string.IsNullOrEmpty(contacts.ImgFile))
                {
                    // ContactsHasAvatar is a first-in, first-out queue shared across pages and
                    // departments. Contacts with an image file wait there for download.
                    ContactsHasAvatar.Add(contacts);
                }
            }

            // Starts the download chain. LoadContactAvatar takes one queued contact, and
            // UpdateContactsAvatar calls it again when done, so images download one after another.
            // A call made while a chain is running starts a second chain that draws from the same
            // queue.
            LoadContactAvatar();

            // 控制是否允许加载更多
            if (contactList.CurrentPage < contactList.TotalPages)
            {
                btnLoadMoreContacts.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                btnLoadMoreContacts.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// 加载联系人头像
        /// </summary>
        private void LoadContactAvatar()
        {
            // An empty queue ends the chain. It restarts when the next page adds contacts that
            // have images.
            if (ContactsHasAvatar.Count <= 0)
            {
                return;
            }

            // The head is removed on the UI thread before the task starts, so a second chain
            // cannot pick the same contact.
            ContactsItemModel contact = ContactsHasAvatar[0];
            ContactsHasAvatar.RemoveAt(0);

            Task.Factory.StartNew((p) =>
            {
                ContactsItemModel param = (ContactsItemModel)p;
                ContactAvatar data = new ContactAvatar()
                {
                    Accid = param.ImAccid,
                    ImageData = null
                };
                try
                {
                    // Both outcomes post to UpdateContactsAvatar so the chain continues. After a
                    // download failure, ImageData stays null and the row keeps its first-letter
                    // background.
                    byte[] buffer = RalbeVikWebClient.DownloadData(param.ImgFile);
                    data.ImageData = buffer;
                    Dispatcher.BeginInvoke(new Action<ContactAvatar>(UpdateContactsAvatar), data);
                }
                catch (Exception exp)
                {
                    NLog.LogManager.GetCurrentClassLogger().Error(exp, "error ocured when load contact avatar picture.");
                    Dispatcher.BeginInvoke(new Action<ContactAvatar>(UpdateContactsAvatar), data);
                }
            }, contact);
        }
        /// <summary>
        /// 更新联系人头像
        /// </summary>
        /// <param name="avatar"></param>
        private void UpdateContactsAvatar(ContactAvatar avatar)
        {
            if (avatar.ImageData != null)
            {
                using (MemoryStream ms = new MemoryStream(avatar.ImageData))
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    // OnLoad makes EndInit read the whole stream, so the MemoryStream can be
                    // disposed when the using block ends without breaking the image.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.StreamSource = ms;
                    try
                    {
                        // A decode failure is logged and bi is set to null. No row is changed in
                        // that case, and the chain still moves on.
                        bi.EndInit();
                    }
                    catch (Exception exp)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error(exp, "error ocured when load contact avatar picture.");
                        bi = null;
                    }
                    ImageBrush brush = new ImageBrush();
                    if (bi != null)
                    {
                        brush.ImageSource = bi;
                        brush.Stretch = Stretch.UniformToFill;
                        // Every row in the current department list with this ImAccid gets the
                        // brush. If the user has moved to another department, no row matches and
                        // the image is not kept. Search result rows are not updated here.
                        foreach (ContactsListItemModel item in ContactCollection)
                        {
                            if (item.ImAccid == avatar.Accid)
                            {
                                item.AvatarImage = brush;
                            }
                        }
                    }
                    bi?.Freeze();
                }
            }
            // Moves on to the next queued contact, whether this one succeeded, failed to download
            // or failed to decode.
            LoadContactAvatar();
        }

        private void btnRefreshContactsList_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while a load is in progress, which avoids overlapping page
            // fetches for the same department.
            if (!IsLoadingContacts)
            {
                // 清空已经选中的列表
                SelectedContactCollection.Clear();

                // 清空并重新加载当前部门缓存数据
                if (OrganizationStructureTree != null && CurrentDepartment != null)
                {
                    // 清除缓存的部门数据，从根部门开始加载，否则可能进入空部门。
                    CachedContactListData.Remove(CurrentDepartment.Id);

                    // 将仍是从该部门加载数据。
                    DisplayDepartmentContactList();
                }
                else
                {
                    // Without a tree, the whole cache is cleared and the tree itself is fetched
                    // again before the list is reloaded.
                    CachedContactListData.Clear();

                    LoadContactListInRootDepartment();
                }
            }
        }

        /// <summary>
        /// 搜索框里的文本改变，若文本不为空，可见搜索按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxSearchContacts_TextChanged(object sender, TextChangedEventArgs e)
        {
            // IsNullOrWhiteSpace also covers null and empty, so whitespace-only text hides the
            // results panel, clears old results and disables the search button.
            if (string.IsNullOrEmpty(textBoxSearchContacts.Text) || string.IsNullOrWhiteSpace(textBoxSearchContacts.Text))
            {
                ContactsForSearchContainer.Visibility = System.Windows.Visibility.Hidden;
                btnLoadMoreSearchResult.Visibility = Visibility.Hidden;
                ContactCollectionForSearch.Clear();
                btnSearchContact.IsEnabled = false;
            }
            else
            {
                btnSearchContact.IsEnabled = true;
            }
        }

        /// <summary>
        /// 搜索框 Enter键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxSearchContacts_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter reuses the button handler with null arguments. That handler does not read its
            // arguments, and it repeats the blank-text check.
            if (e.Key == Key.Return && !(string.IsNullOrEmpty(textBoxSearchContacts.Text) || string.IsNullOrWhiteSpace(textBoxSearchContacts.Text)))
            {
                btnSearchContact_Click(null, null);
            }
        }

        /// <summary>
        /// 搜索文本框获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxSearchContacts_GotFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxSearchContacts.Text))
            {
                // The placeholder is a separate text block over the box. It is emptied on focus
                // and restored on lost focus only while the box is empty.
                textBoxSearchContactsPlaceholder.Text = string.Empty;
            }
        }

        /// <summary>
        /// 搜索文本框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxSearchContacts_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxSearchContacts.Text))
            {
                textBoxSearchContactsPlaceholder.Text = TryFindResource("Contacts_SearchTextBoxPlaceholder").ToString();
            }
        }

        /// <summary>
        /// 搜索联系人
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearchContact_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxSearchContacts.Text) || string.IsNullOrWhiteSpace(textBoxSearchContacts.Text))
            {
                return;
            }

            IsInSearchingForContacts = true;
            ContactCollectionForSearch.Clear();
            // The text is stored so that load more asks for the next page of this same query, even
            // if the box is edited afterwards.
            LastSearchText = textBoxSearchContacts.Text;

            // 启动搜索任务
            SearchContactsInServer(textBoxSearchContacts.Text, 1);
        }

        /// <summary>
        /// Search 服务器线程的参数
        /// </summary>
        class SearchTaskParam
        {
            /// <summary>
            /// 搜索的字符串
            /// </summary>
            public string SearchText;
            /// <summary>
            /// 页码
            /// </summary>
            public uint PageIndex;

            public SearchTaskParam()
            { }
        }

        /// <summary>
        /// 搜索联系人
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="pageIndex"></param>
        private void SearchContactsInServer(string searchText, uint pageIndex)
        {
            SearchTaskParam param = new SearchTaskParam()
            {
                SearchText = searchText,
                PageIndex = pageIndex
            };

            Task.Factory.StartNew((object p) =>
            {
                SearchTaskParam taskParam = p as SearchTaskParam;
                try
                {
                    // 从服务器搜索结果列表
                    ContactListModel searchContactListModel = RalbeVikWebAPI.SearchContactsInServer(taskParam.SearchText, taskParam.PageIndex);
                    ContactListModel resultContactListModel = null;
                    if (searchContactListModel != null && searchContactListModel.Data != null)
                    {
                        // 按名字排序，服务器已经搜索了包含关系，客户端此处排序即可。
                        searchContactListModel.Data.Sort((ContactsItemModel x, ContactsItemModel y) =>
                        {
                            return string.Compare(x.NickName, y.NickName, StringComparison.CurrentCulture);
                        });
                        resultContactListModel = searchContactListModel;
                    }

                    // A null model is posted when the server returns nothing. The UI method treats
                    // that as "no results" and resets the paging.
                    Dispatcher.BeginInvoke(new Action<ContactListModel>(AddContactsToSearchListUI), resultContactListModel);
                }
                catch (Exception exp)
                {
                    NLog.LogManager.GetCurrentClassLogger().Error(exp);

                    Dispatcher.BeginInvoke(new Action<Exception>(HandleSearchContactsException), exp);
                }
            }, param);
        }

        /// <summary>
        /// 搜索时发生异常
        /// </summary>
        /// <param name="exception"></param>
        private void HandleSearchContactsException(Exception exception)
        {
            // Clears the search spinner and shows a brief tip. Paging fields keep their previous
            // values, so load more retries the same next page.
            IsInSearchingForContacts = false;
            var message = TryFindResource("Contacts_SearchContactsInServerException").ToString();
            ShowFloatTips(message);
        }

        private void AddContactsToSearchListUI(ContactListModel searchResult)
        {
            // The results panel is shown even for an empty result, so the user sees that the
            // search finished.
            ContactsForSearchContainer.Visibility = System.Windows.Visibility.Visible;

            Visibility buttonVisibility = (ContactsListBoxOperateMode == ContactListBoxMode.CallSingle) ? Visibility.Hidden : Visibility.Visible;

            if (searchResult == null || searchResult.Data == null)
            {
                // Resets paging and hides load more, so no follow-up request is made for a search
                // that returned nothing.
                SearchResultCurrentPageIndex = 0;
                SearchResultTotalPages = 0;
                btnLoadMoreSearchResult.Visibility = Visibility.Hidden;
                return;
            }

            var signOfMe = TryFindResource("Contacts_SignOfMe").ToString();
            int index = 0;
            foreach (var contact in searchResult.Data)
            {
                string name = contact.NickName;

                if (contact.ImAccid == App.IMAccount)
                {
                    name += signOfMe;
                }

                int firstLetterBackgroundIndex = index % 8;
                index++;
                uint departmentId = 0;
                if (!uint.TryParse(contact.DeptId, out departmentId))
                {
                    departmentId = 0;
                }
                ContactCollectionForSearch.Add(new ContactsListItemModel()
                {
                    ImAccid = contact.ImAccid,
                    ContactName = name,
                    DepartmentName = GetDepartmentNameByID(departmentId),
                    FirstLetterBackground = firstLetterBackgroundColors[firstLetterBackgroundIndex],
                    IsSelected = IsItemSelected(contact.ImAccid),
                    IsDepartment = false,
                    ItemMaskBtnVisibility = buttonVisibility,
                    CallThisUserBtnVisibility = System.Windows.Visibility.Hidden,
                    DeleteThisUserBtnVisibility = System.Windows.Visibility.Hidden,
                    DepartmentId = contact.DeptId,
                    UserId = contact.UserId
                });
            }

            // Paging comes from the server. Load more then requests SearchResultCurrentPageIndex +
            // 1 with LastSearchText. For example, on page 1 of 4 the button stays visible and the
            // next request is page 2.
            SearchResultCurrentPageIndex = searchResult.CurrentPage;
            SearchResultTotalPages = searchResult.TotalPages;
            if (SearchResultCurrentPageIndex < SearchResultTotalPages)
            {
                btnLoadMoreSearchResult.Visibility = Visibility.Visible;
            }
            else
            {
                btnLoadMoreSearchResult.Visibility = Visibility.Hidden;
            }

            IsInSearchingForContacts = false;
        }

        public ContactListBoxMode ContactsListBoxOperateMode
        {
            get
            {
                return ContactsListBoxOperateMode_;
            }
            set
            {
                // Single-call mode hides the selected-contacts panel and lets the list panels span
                // both grid columns. Multi-select mode shows the panel and narrows the lists to
                // one column.
                ContactsListBoxOperateMode_ = value;
                if (ContactsListBoxOperateMode_ == ContactListBoxMode.CallSingle)
                {
                    UserToCalledLayer.Visibility = System.Windows.Visibility.Hidden;
                    ContactsContainer.SetValue(Grid.ColumnSpanProperty, 2);
                    ContactsForSearchContainer.SetValue(Grid.ColumnSpanProperty, 2);
                    DepartmentPathToolContainer.SetValue(Grid.ColumnSpanProperty, 2);
                }
                else
                {
                    UserToCalledLayer.Visibility = System.Windows.Visibility.Visible;
                    ContactsContainer.SetValue(Grid.ColumnSpanProperty, 1);
                    ContactsForSearchContainer.SetValue(Grid.ColumnSpanProperty, 1);
                    DepartmentPathToolContainer.SetValue(Grid.ColumnSpanProperty, 1);
                }
                // Row check marks in both lists are reset here. The selected collection itself is
                // cleared by the callers that switch modes.
                ChangeContactListBoxItemOperateMode(ContactsListBoxOperateMode_);
                ChangeContactListBoxForSearchItemOperateMode(ContactsListBoxOperateMode_);
            }
        }

        /// <summary>
        /// 禁用单选模式，立即转换成多选模式。
        /// </summary>
        public void DisableSingleCallMode()
        {
            // Hiding the cancel button removes the only control that switches back to single-call
            // mode.
            ContactsListBoxOperateMode = ContactListBoxMode.MultiSelect;
            btnCancelCallMulti.Visibility = Visibility.Hidden;
        }

        private void ChangeContactListBoxItemOperateMode(ContactListBoxMode opMode)
        {
            Visibility buttonVisibility = Visibility.Visible;
            if (opMode == ContactListBoxMode.CallSingle)
            {
                buttonVisibility = Visibility.Hidden;
            }

            if (ContactCollection != null)
            {
                // Department rows are skipped because their mask button must stay visible for
                // navigation in both modes.
                foreach (ContactsListItemModel item in ContactCollection)
                {
                    // 部门不用设置，总是可见
                    if (!item.IsDepartment)
                    {
                        item.ItemMaskBtnVisibility = buttonVisibility;
                        item.IsSelected = false;
                    }
                }
            }
        }

        private void ChangeContactListBoxForSearchItemOperateMode(ContactListBoxMode opMode)
        {
            Visibility buttonVisibility = Visibility.Visible;
            if (opMode == ContactListBoxMode.CallSingle)
            {
                buttonVisibility = Visibility.Hidden;
            }

            if (ContactCollectionForSearch != null)
            {
                // Search results contain only contacts, so every row gets the new visibility and
                // loses its check mark.
                foreach (ContactsListItemModel item in ContactCollectionForSearch)
                {
                    // 如果不能呼叫，隐藏呼叫按钮
                    item.ItemMaskBtnVisibility = buttonVisibility;
                    item.IsSelected = false;
                }
            }
        }

        private void btnCallMulti_Click(object sender, RoutedEventArgs e)
        {
            // 切换到多选模式
            ContactsListBoxOperateMode = ContactListBoxMode.MultiSelect;
            // Switching to multi-select starts with an empty selection and no checked rows.
            ClearSelectedContactsList();
        }

        private void btnCancelCallMulti_Click(object sender, RoutedEventArgs e)
        {
            ContactsListBoxOperateMode = ContactListBoxMode.CallSingle;
            ClearSelectedContactsList();
        }

        /// <summary>
        /// 单选模式，点击选中且呼叫。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCallThisUser_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag != null && btn.Tag is ContactsListItemModel)
                {
                    var contact = btn.Tag as ContactsListItemModel;

                    // A single-mode call replaces any previous selection with just this contact,
                    // so the call goes to exactly one person.
                    ClearSelectedContactsList();
                    if (App.InMeetingProcess && !EnableCallWhenInMeeting)
                    {
                        string canNotCallInMeetingErrorMessage = TryFindResource("Contacts_CanNotCallInMeeting").ToString();
                        ShowFloatTips(canNotCallInMeetingErrorMessage);
                        return;
                    }

                    // 将点击选中的 联系人 项放到已选列表中
                    SelectedContactCollection.Add(new ContactsListItemModel()
                        {
                            ImAccid = contact.ImAccid,
                            ContactName = contact.ContactName,
                            AvatarImage = contact.AvatarImage,
                            FirstLetterBackground = contact.FirstLetterBackground,
                            UserId = contact.UserId
                        });

                    // 调用按钮，执行呼叫功能
                    btnStartCall_Click(null, null);
                }
            }
        }

        private void btnStartCall_Click(object sender, RoutedEventArgs e)
        {
            // 如果是邀请加入会议模式
            if (CallBtnOperateMode_ == ContactCallBtnOperateMode.InviteToJoin)
            {
                InviteSelectedContactToJoinMeeting();
                return;
            }

            if (SelectedContactCollection.Count == 0)
            {
                return;
            }

            // The resource is a format string whose {0} receives the number of contacts that could
            // still be called.
            string leftConcurrencyResourseInsufficientFormat = TryFindResource("Contacts_LeftConcurrencyResourseInsufficient").ToString();

            // 如果在会议中发起呼叫。
            if (App.InMeetingProcess)
            {
                if (!EnableCallWhenInMeeting)
                {
                    string canNotCallInMeetingErrorMessage = TryFindResource("Contacts_CanNotCallInMeeting").ToString();
                    ShowFloatTips(canNotCallInMeetingErrorMessage);

                    return;
                }

                // 会议中呼叫，非主持人不能呼叫。
                if (!SafeNativeMethods.IsHost(SafeNativeMethods.GetMyID()))
                {
                    string onlyHostCanCallFormat = TryFindResource("Contacts_OnlyHostCanCallTips").ToString();
                    ShowFloatTips(onlyHostCanCallFormat);
                    return;
                }

                // 保存要加入的会议的会议号，以便呼叫成功时等待加入会议回应。
                MeetingIDToJoin = App.CurrentMeetingNumber;

                // 如果是并发会议室，在发起呼叫前需要先检查是否能够增加呼叫列表。
                if (App.AccountType == AccountType.Concurrent)
                {
                    // 重新获取会议室的容量，在会议进行中时动态增减呼入资源。
                    ConfigDataModel configData = App.ConferenceService.GetConfBymeetingNumber(App.CurrentMeetingNumber);
                    if (configData == null)
                    {
                        return;
                    }
                    // 通过会议剩余时间计算剩余可用资源，resetday为0
                    int leftCount = RalbeVikWebAPI.GetLeftConcurrentCount(configData.StartTime, configData.Duration, 0, App.CurrentMeetingNumber);

                    int confNumParties = configData.ConfNumParties ?? 0;
                    // Current use counts people in the meeting plus calls not yet answered. For
                    // example, with leftCount 10, 4 in the meeting, 1 pending and 6 selected,
                    // desired is 11, which exceeds 10, so the tip shows max(10 - 5, 0) = 5.
                    int currentParticipantCount = SafeNativeMethods.GetParticipantCount() + MeetingCallBusiness.GetNotSuccessItemCountInCallList();
                    int desiredParticipantCount = SelectedContactCollection.Count + currentParticipantCount;
                    // 可呼叫的数量超过了剩余可用资源
                    if (desiredParticipantCount > leftCount)
                    {
                        int notExceedLeftCountInt = leftCount - currentParticipantCount;
                        notExceedLeftCountInt = notExceedLeftCountInt < 0 ? 0 : notExceedLeftCountInt;
                        // 并发资源不足
                        var errorMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, leftConcurrencyResourseInsufficientFormat, notExceedLeftCountInt);
                        ShowFloatTips(errorMessage);
                        return;
                    }

                    // 增加会议室容量
                    IncreaseMeetingDurationAndCapacityResponseData data;
                    // The capacity increase is requested only when desired exceeds the room's
                    // party count, thanks to short-circuit evaluation. For example, confNumParties
                    // 8 and desired 10 asks for 2 more. If the request fails, the remaining count
                    // is fetched again for the tip.
                    if ((desiredParticipantCount > confNumParties) && !RalbeVikWebAPI.IncreaseMeetingDurationAndCapacity(App.CurrentMeetingNumber, 0 /* 不增加时间 */, desiredParticipantCount - confNumParties, out data))
                    {
                        leftCount = RalbeVikWebAPI.GetLeftConcurrentCount(configData.StartTime, configData.Duration, 0, App.CurrentMeetingNumber);
                        int notExceedLeftCountInt = leftCount - currentParticipantCount;
                        notExceedLeftCountInt = notExceedLeftCountInt < 0 ? 0 : notExceedLeftCountInt;
                        // 并发资源不足
                        var errorMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, leftConcurrencyResourseInsufficientFormat, notExceedLeftCountInt);
                        ShowFloatTips(errorMessage);
                        return;
                    }
                }

                // 添加到呼叫列表
                List<string> contactList = new List<string>();
                foreach (ContactsListItemModel contact in SelectedContactCollection)
                {
                    contactList.Add(contact.ContactName);
                }
                //发送IM信令，记录日志信息
                OperationLog.LogIMAsync("CALL_IN_MEETING", contactList);

                // Reads the selection, so it must run before ClearSelectedContactsList. It also
                // clears the pending call list first, so only this selection is called.
                AddSelectedUserToCallList();

                // 开始呼叫
                MeetingCallBusiness.StartCall();

                // 清空已选呼叫列表
                ClearSelectedContactsList();
            }
            else
            {
                if (App.AccountType == AccountType.Shared)
                {
                    // Shared accounts pick a room in a dialog first, and the meeting starts in
                    // btnStartMeeting_Click. The minimum size counts the selection plus the
                    // caller.
                    ShareTypeUserSelectRoomLayer.Visibility = System.Windows.Visibility.Visible;
                    ShareTypeUserSelectRoomControl.MinimumParticipantCount = SelectedContactCollection.Count + 1;
                    // 重置会议主题，持续时间，会议密码
                    ShareTypeUserSelectRoomControl.Init();
                }
                else if (App.AccountType == AccountType.Exclusive)
                {
                    // Exclusive accounts start their private meeting. Its host key, if the config
                    // is found, becomes the password passed to the call list.
                    MeetingIDToJoin = App.PrivateMeetingNumber;
                    MeetingPswdForJoin = "";
                    ConfigDataModel configModel = App.ConferenceService.GetConfBymeetingNumber(App.PrivateMeetingNumber);
                    if (configModel != null)
                    {
                        MeetingPswdForJoin = configModel.HostKey;
                    }

                    // The log entry is CALL_CONTACT_SINGLE for one contact and CALL_CONTACT_MULTI
                    // otherwise, with the contact names.
                    if (SelectedContactCollection.Count == 1)
                    {
                        List<string> singleContact = new List<string>(1);
                        singleContact.Add(SelectedContactCollection[0].ContactName);
                        OperationLog.LogIMAsync("CALL_CONTACT_SINGLE", singleContact);
                    }
                    else
                    {
                        List<string> contactList = new List<string>();
                        foreach (ContactsListItemModel contact in SelectedContactCollection)
                        {
                            contactList.Add(contact.ContactName);
                        }
                        OperationLog.LogIMAsync("CALL_CONTACT_MULTI", contactList);
                    }

                    AddSelectedUserToCallList();
                    ClearSelectedContactsList();
                    App.CurrentMeetingCapacity = App.PrivateMeetingRoomCapacity;
                    App.ConferenceService.ExclusiveUserQuickStartConference();
                }
                else if (App.AccountType == AccountType.Concurrent)
                {
                    // The remaining count is checked for a 60-minute window starting now, with the
                    // caller counted as well. For example, 3 selected needs 4. A leftCount of 3
                    // shows 2 callable, and a leftCount of 1 or less shows 0.
                    int leftCount = RalbeVikWebAPI.GetLeftConcurrentCount(DateTime.Now, 60 /* 默认持续时间60分钟 */, 0, null);
                    int requestSize = SelectedContactCollection.Count + 1;
                    if (leftCount < requestSize)
                    {
                        if (leftCount > 1)
                        {
                            string errorMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, leftConcurrencyResourseInsufficientFormat, leftCount - 1);
                            ShowFloatTips(errorMessage);
                        }
                        else
                        {
                            string errorMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, leftConcurrencyResourseInsufficientFormat, 0);
                            ShowFloatTips(errorMessage);
                        }

                        return;
                    }

                    // An instant meeting is booked for 60 minutes with no host key, sized for the
                    // selection plus the caller.
                    AppointmentDetails data = new AppointmentDetails();
                    data.ConfName = App.NickName + "'s instant meeting";
                    data.HostName = App.NickName;
                    data.HostKey = string.Empty;
                    data.StartTime = DateTime.Now;
                    data.EndTime = data.StartTime.AddMinutes(60);
                    data.ConfNumParties = requestSize;      // 邀请参加会议的人员数加上自己
                    // 即时会议修改预定状态为2，免预定
                    data.IsInstantMeeting = 1;

                    ConfigDataModel confInfo = null;
                    string result = "";
                    string syncMessage = String.Empty;
                    bool ret = App.ConferenceService.ShareUserConfReservation(data, out confInfo, out result, out syncMessage);

                    MainWindow window = this.Tag as MainWindow;
                    // A "202" result shows the appointment_haveExisted message and stops before
                    // any call list is built.
                    if (result == "202")
                    {
                        window.ShowMessageBox(FindResource("appointment_haveExisted").ToString(), "");
                        return;
                    }

                    if (ret && confInfo != null)
                    {
                        // On success, the reserved meeting's number and an empty password are set
                        // before the call list is filled. The meeting number is also kept in
                        // App.MeetingIDToCancel.
                        MeetingIDToJoin = confInfo.MeetingNumber;
                        MeetingPswdForJoin = string.Empty;

                        AddSelectedUserToCallList();

                        //发送IM信令，记录日志信息
                        if (SelectedContactCollection.Count == 1)
                        {
                            List<string> singleContact = new List<string>(1);
                            singleContact.Add(SelectedContactCollection[0].ContactName);
                            OperationLog.LogIMAsync("CALL_CONTACT_SINGLE", singleContact);
                        }
                        else
                        {
                            List<string> contactList = new List<string>();
                            foreach (ContactsListItemModel contact in SelectedContactCollection)
                            {
                                contactList.Add(contact.ContactName);
                            }
                            OperationLog.LogIMAsync("CALL_CONTACT_MULTI", contactList);
                        }

                        App.CurrentMeetingCapacity = data.ConfNumParties;
                        App.PrepareStartMeeting(confInfo.MeetingNumber);
                        App.MeetingIDToCancel = MeetingIDToJoin;
                        // A false result from StartMeeting releases the meeting. The selection is
                        // still cleared and the room layer still hidden afterwards.
                        if (!App.StartMeeting(confInfo.UserId, App.NickName, confInfo.Token, confInfo.MeetingNumber, "", null))
                        {
                            App.ReleaseMeeting();
                        }

                        // 清空已选呼叫列表
                        ClearSelectedContactsList();

                        // 隐藏会议室更改界面
                        ShareTypeUserSelectRoomLayer.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        // When the reservation fails without the "202" result, an error box is
                        // shown and the selection stays, so the user can try again.
                        window.ShowMessageBox(FindResource("ReserveRoomError").ToString(), FindResource("ReserveRoomErrorDescription").ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 发送联系人邀请
        /// </summary>
        private void InviteSelectedContactToJoinMeeting()
        {
            // Invitations use UserId rather than ImAccid and the meeting id set through
            // SetVirtualMeetingId. The result is shown only as a tip.
            List<string> invitedUserList = new List<string>();
            foreach (ContactsListItemModel contact in SelectedContactCollection)
            {
                invitedUserList.Add(contact.UserId);
            }

            if (RalbeVikWebAPI.InviteContactsToJoinMeeting(VirtualMeetingId_.ToString(System.Globalization.CultureInfo.InvariantCulture), invitedUserList))
            {
                ShowFloatTips(TryFindResource("Contacts_InviteContactsSucceeded").ToString());
            }
            else
            {
                ShowFloatTips(TryFindResource("Contacts_InviteContactsFailed").ToString());
            }
        }

        /// <summary>
        /// 更新当前用户可用的并发资源。
        /// </summary>
        public void UpdateLeftAvailableConcurrentCount()
        {
            // Exceptions from either query are logged and swallowed, so callers never see a
            // failure from this method.
            try
            {
                if (App.InMeetingProcess)
                {
                    // 重新获取会议室的容量，在会议进行中时动态增减呼入资源。
                    ConfigDataModel configData = App.ConferenceService.GetConfBymeetingNumber(App.CurrentMeetingNumber);
                    if (configData == null)
                    {
                        return;
                    }

                    DateTime confEndTime = configData.StartTime.AddMinutes(configData.Duration);
                    // 通过会议剩余时间计算剩余可用资源，resetday为0
                    int leftConcurrencyCount = RalbeVikWebAPI.GetLeftConcurrentCount(configData.StartTime, configData.Duration, 0, App.CurrentMeetingNumber);
                    int total = configData.ConfNumParties ?? 0;
                }
                else
                {
                    // Outside a meeting, the same 60-minute window from now is queried as when a
                    // Concurrent account starts an instant meeting.
                    RalbeVikWebAPI.GetLeftConcurrentCount(DateTime.Now, 60 /* 默认持续时间60分钟 */, 0, null);
                }
            }
            catch (Exception exp)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(exp);
            }
        }

        /// <summary>
        /// 单选模式，点击列表项按钮选中。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContactItemMaskButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button))
            {
                return;
            }

            Button btn = sender as Button;
            if (btn.Tag == null || !(btn.Tag is ContactsListItemModel))
            {
                return;
            }

            var contact = btn.Tag as ContactsListItemModel;
            // A department row navigates instead of selecting: it makes the child the current
            // department, adds it as the last path button and shows its rows.
            if (contact.IsDepartment)
            {
                // 切换到当前部门
                CurrentDepartment = FindDepartmentById(OrganizationStructureTree, contact.DepartmentId);

                // 添加到部门路径
                AddToDepartmentPath(CurrentDepartment.DeptName, CurrentDepartment.Id.ToString());

                // 显示部门
                DisplayDepartmentContactList();
                return;
            }

            // The user's own row cannot be selected, so the caller is never put on the call list.
            if (contact.ImAccid == App.IMAccount)
            {
                return;
            }

            // This is a toggle: a row that is already checked is removed from the selection by the
            // first matching ImAccid.
            if (contact.IsSelected)
            {
                // 寻找已经在列表中的联系人
                for (int i = 0; i < SelectedContactCollection.Count; i++)
                {
                    if (SelectedContactCollection[i].ImAccid == contact.ImAccid)
                    {
                        SelectedContactCollection.RemoveAt(i);
                        break;
                    }
                }
            }
            else
            {
                // 如果选择列表超过了限制的话，提醒用户。
                if (CallBtnOperateMode_ == ContactCallBtnOperateMode.InviteToJoin)
                {
                    // + 1 是包含自己
                    if (SelectedContactCollection.Count + 1 + 1 > SelectLimit)
                    {
                        string reachInviteLimitPrompted = TryFindResource("Contacts_ReachInviteLimitPrompt").ToString();
                        ShowFloatTips(reachInviteLimitPrompted);
                        return;
                    }
                }
                else
                {
                    // 如果是呼叫参加新会议
                    if (App.InMeetingProcess)
                    {
                        if (!EnableCallWhenInMeeting)
                        {
                            string canNotCallInMeetingErrorMessage = TryFindResource("Contacts_CanNotCallInMeeting").ToString();
                            ShowFloatTips(canNotCallInMeetingErrorMessage);
                            return;
                        }

                        // 会议中呼叫，非主持人不能呼叫。
                        if (!SafeNativeMethods.IsHost(SafeNativeMethods.GetMyID()))
                        {
                            string onlyHostCanCallFormat = TryFindResource("Contacts_OnlyHostCanCallTips").ToString();
                            ShowFloatTips(onlyHostCanCallFormat);
                            return;
                        }

                        // 呼叫预置的联系人可能增加会议中的参加人员，需要判断参加会议人数的容量，否则浪费了带宽
                        int confCapacity;
                        // Shared and Exclusive meetings use the current capacity. Concurrent
                        // meetings are unlimited here because btnStartCall_Click checks their
                        // resources and raises capacity when the call starts.
                        if (App.AccountType == AccountType.Shared || App.AccountType == AccountType.Exclusive)
                        {
                            confCapacity = App.CurrentMeetingCapacity;
                        }
                        else
                        {
                            /* 使用int的最大值，并发模式没有人数限制。*/
                            confCapacity = Int32.MaxValue;
                        }

                        // Counts the selection, the people in the meeting and the new contact.
                        // With capacity 6 and 3 participants, 2 selected gives 6 and is allowed,
                        // while 3 selected gives 7 and is refused.
                        if (SelectedContactCollection.Count + SafeNativeMethods.GetParticipantCount() + 1 > confCapacity)
                        {
                            // 超过了会议人数限制的话，禁止继续加入参加会议的人员。
                            string meetingRoomIsFullPrompt = TryFindResource("Contacts_MeetingRoomIsFull").ToString();
                            ShowFloatTips(meetingRoomIsFullPrompt);
                            return;
                        }
                    }
                    else
                    {
                        // 会议未开始，根据会议先所有的测试来判断，是否可用呼叫
                        int confCapacity;
                        if (App.AccountType == AccountType.Exclusive)
                        {
                            confCapacity = App.PrivateMeetingRoomCapacity;
                        }
                        else if (App.AccountType == AccountType.Shared)
                        {
                            if (RoomsCapacityList != null && RoomsCapacityList.Count > 0)
                            {
                                // The last availability entry's capacity is used. A Shared account
                                // without availability data gets 0, so every selection is refused.
                                confCapacity = RoomsCapacityList[RoomsCapacityList.Count - 1].Capacity;
                            }
                            else
                            {
                                confCapacity = 0;
                            }
                        }
                        else
                        {
                            /* 使用int的最大值，并发模式没有人数限制。*/
                            confCapacity = Int32.MaxValue;
                        }

                        // Counts the selection, the new contact and the caller. With an Exclusive
                        // capacity of 4, 2 selected gives 4 and is allowed, while 3 selected gives
                        // 5 and is refused.
                        if (SelectedContactCollection.Count + 1 + 1 > confCapacity)
                        {
                            string meetingRoomIsFullPrompt = TryFindResource("Contacts_MeetingRoomIsFull").ToString();
                            ShowFloatTips(meetingRoomIsFullPrompt);
                            return;
                        }
                    }
                }

                // 将联系人发加到已经选中的联系人列表中
                SelectedContactCollection.Add(new ContactsListItemModel()
                {
                    ImAccid = contact.ImAccid,
                    ContactName = contact.ContactName,
                    AvatarImage = contact.AvatarImage,
                    FirstLetterBackground = contact.FirstLetterBackground,
                    UserId = contact.UserId
                });
            }

            // The new state is the opposite of the clicked row's current flag. It is applied by
            // ImAccid in both lists so the same person shows the same check in the department list
            // and the search results.
            bool selected = !contact.IsSelected;
            SetItemSelectedStateInContactsList(contact.ImAccid, selected);
            SetItemSelectedStateInContactsListForSearch(contact.ImAccid, selected);
        }

        /// <summary>
        /// 选择当前部门的全部成员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectDepartmentsAllMembersBtn_Click(object sender, RoutedEventArgs e)
        {
            // 选择当前部门和所有子部门的用户，加入已选列表中
            foreach (ContactsListItemModel item in ContactCollection)
            {
                // 文件夹是子部门，自己不加入呼叫列表
                if (!item.IsDepartment && item.ImAccid != App.IMAccount)
                {
                    ContactsListItemModel selected;
                    try
                    {
                        // First throws InvalidOperationException when no match exists. The catch
                        // block is therefore the path for contacts not yet selected.
                        selected = SelectedContactCollection.First(p => p.ImAccid == item.ImAccid);
                    }
                    catch (InvalidOperationException)
                    {
                        // 列表中无此项
                        // 将联系人加到已经选中的联系人列表中
                        SelectedContactCollection.Add(new ContactsListItemModel()
                        {
                            ImAccid = item.ImAccid,
                            ContactName = item.ContactName,
                            AvatarImage = item.AvatarImage,
                            FirstLetterBackground = item.FirstLetterBackground,
                            UserId = item.UserId
                        });

                        SetItemSelectedStateInContactsList(item.ImAccid, true);
                        SetItemSelectedStateInContactsListForSearch(item.ImAccid, true);
                    }
                }
            }
        }

        /// <summary>
        /// 联系人项目中，鼠标进入。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContactsListBoxItemGrid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Grid)
            {
                Grid grid = sender as Grid;
                // The call button is shown on hover only in single-call mode, only on contact rows
                // and never on the user's own row.
                if (ContactsListBoxOperateMode == ContactListBoxMode.CallSingle && grid.Tag != null && grid.Tag is ContactsListItemModel)
                {
                    ContactsListItemModel contact = grid.Tag as ContactsListItemModel;
                    if (!contact.IsDepartment)
                    {
                        if (contact.ImAccid == App.IMAccount)
                        {
                            return;
                        }

                        contact.CallThisUserBtnVisibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// 联系人项目中，鼠标离开。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContactsListBoxItemGrid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Grid)
            {
                Grid grid = sender as Grid;
                if (ContactsListBoxOperateMode == ContactListBoxMode.CallSingle && grid.Tag != null && grid.Tag is ContactsListItemModel)
                {
                    ContactsListItemModel contact = grid.Tag as ContactsListItemModel;
                    // Hides the call button on every row in single mode, including rows where it
                    // was never shown.
                    contact.CallThisUserBtnVisibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 取消选择联系人项。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteThisUser_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag != null && btn.Tag is ContactsListItemModel)
                {
                    var contact = btn.Tag as ContactsListItemModel;
                    // The Tag is the copy in the selected list. Removing it by reference and then
                    // clearing the check by ImAccid in both lists unchecks the original rows.
                    contact.IsSelected = !contact.IsSelected;
                    try
                    {
                        string im = contact.ImAccid;
                        SelectedContactCollection.Remove(contact);

                        SetItemSelectedStateInContactsList(im, false);
                        SetItemSelectedStateInContactsListForSearch(im, false);
                    }
                    catch (InvalidOperationException)
                    {
                        // 容错，不作任何操作
                    }
                }
            }
        }

        /// <summary>
        /// 清空用户选择列表。
        /// </summary>
        private void ClearSelectedContactsList()
        {
            // Checks are cleared before the collection is emptied, because afterwards there would
            // be no ImAccid values left to clear.
            foreach (var contact in SelectedContactCollection)
            {
                SetItemSelectedStateInContactsList(contact.ImAccid, false);
                SetItemSelectedStateInContactsListForSearch(contact.ImAccid, false);
            }

            SelectedContactCollection.Clear();
        }

        #region 联系人列表辅助函数

        /// <summary>
        /// 设置主界面上的联系人列表中选中状态
        /// </summary>
        /// <param name="ImAccountId"></param>
        /// <param name="selected"></param>
        private void SetItemSelectedStateInContactsList(string ImAccountId, bool selected)
        {
            try
            {
                if (ContactCollection != null)
                {
                    // Only the first row with this ImAccid is updated. When no row has it, First
                    // throws and the call does nothing.
                    ContactCollection.First(p => p.ImAccid == ImAccountId).IsSelected = selected;
                }
            }
            catch (InvalidOperationException)
            {
                // 无此项
            }
        }

        /// <summary>
        /// 设置搜索窗口中的联系人列表中选中状态
        /// </summary>
        /// <param name="ImAccountId"></param>
        /// <param name="selected"></param>
        private void SetItemSelectedStateInContactsListForSearch(string ImAccountId, bool selected)
        {
            try
            {
                if (ContactCollectionForSearch != null)
                {
                    ContactCollectionForSearch.First(p => p.ImAccid == ImAccountId).IsSelected = selected;
                }
            }
            catch (InvalidOperationException)
            {
                // 无此项
            }
        }

        /// <summary>
        /// 指定的坐席是否已经选中。
        /// </summary>
        /// <param name="ImAccountId"></param>
        /// <returns></returns>
        private bool IsItemSelected(string ImAccountId)
        {
            if (SelectedContactCollection != null)
            {
                try
                {
                    // Reports membership by ImAccid, with First's exception standing for "not
                    // found". The result decides the initial check mark when rows are built.
                    SelectedContactCollection.First(p => p.ImAccid == ImAccountId);
                    return true;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// 确认取消的按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelStartMeeting_Click(object sender, RoutedEventArgs e)
        {
            // Only the room dialog closes. The selection is kept, so the user can reopen the
            // dialog or change contacts.
            ShareTypeUserSelectRoomLayer.Visibility = System.Windows.Visibility.Hidden;

        }

        /// <summary>
        /// 共享会议室开始会议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartMeeting_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = this.Tag as MainWindow;
            try
            {
                // 检查会议主题
                string topic = ShareTypeUserSelectRoomControl.MeetingTopic;
                // Checks run in order: topic, duration, password and then room size. Each failure
                // shows a message and stops before any reservation is made.
                if (string.IsNullOrEmpty(topic))
                {
                    window.ShowMessageBox(this.FindResource("appointment_emptyTopic").ToString(), "");
                    return;
                }

                // 检查持续时间
                int duration = ShareTypeUserSelectRoomControl.MeetingDuration;
                if (duration == 0)
                {
                    window.ShowMessageBox(this.FindResource("appointment_invalidDuration").ToString(), "");
                    return;
                }

                string pswd = ShareTypeUserSelectRoomControl.MeetingPassword;
                // A password is optional, but if given it needs at least 6 characters. For
                // example, "" is accepted and "12345" is refused.
                if (!String.IsNullOrEmpty(pswd) && pswd.Length < 6)
                {
                    window.ShowMessageBox(this.FindResource("InvalidMeetingPassword").ToString(), "");
                    return;
                }

                // 检查会议室容量是否超过准备参加会议人员总数
                if (ShareTypeUserSelectRoomControl.RoomCapacity <= SelectedContactCollection.Count)
                {
                    string content = TryFindResource("Contacts_RoomCapacityLessThanSelectionTips").ToString();
                    if (!AppMessageBox.Show(content, System.Windows.MessageBoxButton.OKCancel))
                    {
                        return;
                    }
                }

                // 准备会议信息
                AppointmentDetails data = new AppointmentDetails();
                data.ConfName = topic; // 会议主题
                data.HostName = App.NickName;
                data.HostKey = pswd;
                data.StartTime = DateTime.Now;
                data.EndTime = data.StartTime.AddMinutes(duration);
                data.ConfNumParties = ShareTypeUserSelectRoomControl.RoomCapacity;
                // 即时会议
                data.IsInstantMeeting = 1;

                ConfigDataModel user = null;
                string result = "";
                string syncMessage = String.Empty;
                bool ret = App.ConferenceService.ShareUserConfReservation(data, out user, out result, out syncMessage);

                if (result == "202")
                {
                    window.ShowMessageBox(this.FindResource("appointment_haveExisted").ToString(), "");
                    return;
                }

                if (ret && user != null)
                {
                    MeetingIDToJoin = user.MeetingNumber;
                    // The password from the dialog goes with the meeting number into
                    // MeetingCallBusiness, so called contacts join with it.
                    MeetingPswdForJoin = pswd;

                    AddSelectedUserToCallList();

                    //发送IM信令，记录日志信息
                    if (SelectedContactCollection.Count == 1)
                    {
                        List<string> singleContact = new List<string>(1);
                        singleContact.Add(SelectedContactCollection[0].ContactName);
                        OperationLog.LogIMAsync("CALL_CONTACT_SINGLE", singleContact);
                    }
                    else
                    {
                        List<string> contactList = new List<string>();
                        foreach (ContactsListItemModel contact in SelectedContactCollection)
                        {
                            contactList.Add(contact.ContactName);
                        }
                        OperationLog.LogIMAsync("CALL_CONTACT_MULTI", contactList);
                    }

                    App.CurrentMeetingCapacity = data.ConfNumParties;
                    App.PrepareStartMeeting(user.MeetingNumber);
                    App.MeetingIDToCancel = MeetingIDToJoin;
                    if (!App.StartMeeting(user.UserId, App.NickName, user.Token, user.MeetingNumber, "", null))
                    {
                        App.ReleaseMeeting();
                    }

                    // 清空已选呼叫列表
                    ClearSelectedContactsList();

                    // 隐藏会议室更改界面
                    ShareTypeUserSelectRoomLayer.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    window.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), this.FindResource("ReserveRoomErrorDescription").ToString());
                }
            }
            catch (Exception)
            {
                // Any exception releases the meeting and is then rethrown, so a half-started
                // meeting is not left behind.
                App.ReleaseMeeting();
                throw;
            }
        }

        /// <summary>
        /// 要拨出的会议号
        /// </summary>
        public string MeetingIDToJoin { get; set; }
        /// <summary>
        /// 要拨出的会议密码
        /// </summary>
        public string MeetingPswdForJoin { get; set; }

        /// <summary>
        /// Callers must set MeetingIDToJoin and MeetingPswdForJoin first, because they are copied
        /// into MeetingCallBusiness here. The pending list is cleared before the current selection
        /// is added.
        /// </summary>
        private void AddSelectedUserToCallList()
        {
            // 清空呼叫者列表
            MeetingCallBusiness.ClearCallPendingList();

            // 添加联系人到列表
            MeetingCallBusiness.MeetingIDToCall = MeetingIDToJoin;
            MeetingCallBusiness.MeetingPswdForJoin = MeetingPswdForJoin;

            foreach (ContactsListItemModel contact in SelectedContactCollection)
            {
                MeetingCallBusiness.AddUserToCallPendingList(contact);
            }
        }

        /// <summary>
        /// 启示标志位，开启后参会人员可呼叫她人加入会议
        /// </summary>
        public bool EnableCallWhenInMeeting
        {
            get
            {
                return EnableCallWhenInMeeting_;
            }
            set
            {
                EnableCallWhenInMeeting_ = value;
            }
        }

        #region Float Tips
        /// <summary>
        /// 通讯录悬浮弹出浮层定时器
        /// </summary>
        DispatcherTimer timerToHideFloatTips;

        /// <summary>
        /// 通讯录悬浮弹出浮层
        /// </summary>
        /// <param name="message"></param>
        private void ShowFloatTips(string message)
        {
            // 在界面上短暂地显示错误提示，然后消失
            FloatTipsTextBlock.Text = message;
            // The timer is created on first use with a 3-second interval. Stop followed by Start
            // restarts the countdown, so a message shown at t=2 after another at t=0 hides at t=5.
            FloatTipsLayer.Visibility = System.Windows.Visibility.Visible;
            if (timerToHideFloatTips == null)
            {
                timerToHideFloatTips = new DispatcherTimer();
                timerToHideFloatTips.Interval = new TimeSpan(0, 0, 3);
                timerToHideFloatTips.Tick += new EventHandler(TimerToHideFloatTips_Tick);
            }
            timerToHideFloatTips.Stop();
            timerToHideFloatTips.Start();
        }
        private void TimerToHideFloatTips_Tick(object sender, EventArgs e)
        {
            // The first tick hides the tips layer and leaves the timer running. The next tick
            // finds the layer hidden and stops the timer.
            if (FloatTipsLayer.Visibility == System.Windows.Visibility.Visible)
            {
                FloatTipsLayer.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                // 此处保障不必关闭界面别的地方导致FloatTipsLayer不可见时，此定时器也关闭。
                this.timerToHideFloatTips.Stop();
            }
        }
        #endregion

        #region private functions

        /// <summary>
        /// 将组织树结构转化成一维数组，加快检索。
        /// </summary>
        /// <param name="tree"></param>
        private void ConvertOrganizationStructureTreeToArray(OrganizationStructure tree)
        {
            // A pre-order walk: each node is added before its children, so a tree Root{A{C}, B}
            // gives [Root, A, C, B].
            if (tree != null)
            {
                Departments.Add(new Department()
                {
                    Id = tree.Id,
                    Name = tree.DeptName,
                    ParentId = tree.Parent
                });

                if (tree.Children != null && tree.Children.Count > 0)
                {
                    foreach (var node in tree.Children)
                    {
                        ConvertOrganizationStructureTreeToArray(node);
                    }
                }
            }
        }

        /// <summary>
        /// 搜索部门是否在部门列表中，如果存在，返回寻找的部门列表，first是部门自身。
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="deptId"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool FindDepartmentInOrganizationTreeByDepth(OrganizationStructure tree, string deptId, Stack<Department> path)
        {
            if (tree == null || string.IsNullOrEmpty(deptId) || path == null)
            {
                return false;
            }

            // The node is pushed before it is compared, so on success the target itself is on top
            // of the stack.
            path.Push(new Department()
                {
                    Id = tree.Id,
                    ParentId = tree.Parent,
                    Name = tree.DeptName
                });

            if (tree.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) == deptId)
            {
                return true;
            }

            bool findSuccess = false;
            if (tree.Children != null && tree.Children.Count > 0)
            {
                foreach (var node in tree.Children)
                {
                    if (FindDepartmentInOrganizationTreeByDepth(node, deptId, path))
                    {
                        findSuccess = true;
                        break;
                    }
                }
            }

            // A subtree that does not contain the target pops its own entry, leaving only the
            // chain of ancestors. For example, in Root(1){A(2){C(4)}, B(3)}, searching "3" pushes
            // 1, 2, 4, pops 4 and 2, and then pushes 3, giving [1, 3].
            if (!findSuccess)
            {
                path.Pop();
            }

            return findSuccess;
        }

        /// <summary>
        /// 根据部门id检索部门
        /// </summary>
        /// <param name="deptID"></param>
        /// <returns></returns>
        private string GetDepartmentNameByID(uint deptID)
        {
            // A linear scan of the flat list that returns the first department with this Id, or an
            // empty string when none matches.
            int first = Departments.FindIndex(p => p.Id == deptID);
            // 从无序列表中检索，暂时还好，当客户端的物理设计更改时，需要重新考虑此实现。
            if (first != -1)
            {
                return Departments[first].Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// 根据部门id寻找部门。
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="deptId"></param>
        /// <returns></returns>
        private OrganizationStructure FindDepartmentById(OrganizationStructure tree, string deptId)
        {
            // A depth-first search over Id strings that returns the first matching node, or null
            // when there is no match or the tree is null.
            if (tree != null)
            {
                // 根部门也可能是通讯录缓存的Id
                if (tree.Id.ToString() == deptId)
                {
                    return tree;
                }

                // 搜索子部门
                if (tree.Children != null && tree.Children.Count > 0)
                {
                    foreach (var node in tree.Children)
                    {
                        if (node.Id.ToString() == deptId)
                        {
                            return node;
                        }
                        else
                        {
                            var department = FindDepartmentById(node, deptId);
                            if (department != null)
                            {
                                return department;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 清空部门路径
        /// </summary>
        private void ClearDepartmentPath()
        {
            // ScrollViewer 和 StackPanel 是控件树中不同级别的
            DepartmentPath.Children.Clear();
        }

        /// <summary>
        /// 在部门路径工具条（scroll viewer）上添加一个按钮（代表一个部门）
        /// </summary>
        /// <param name="deptName"></param>
        private void AddToDepartmentPath(string deptName, string deptId)
        {
            // The old last button becomes clickable and gets ">" appended. The new button is added
            // disabled because it stands for the department being shown. Its Tag holds the id
            // string that DepartmentPathBtn_Click uses.
            if (DepartmentPath.Children.Count > 0)
            {
                Button previous = DepartmentPath.Children[DepartmentPath.Children.Count - 1] as Button;
                previous.IsEnabled = true;

                // 将上一个Button的内容添加
                previous.Content = previous.Content?.ToString() + ">";
            }

            // 创建新部门
            Button btn = new Button();
            btn.Style = this.FindResource("DepartmentPathButtonStyle") as Style;
            btn.Content = deptName;
            btn.MaxWidth = 150;
            btn.Tag = deptId;
            btn.Click += new RoutedEventHandler(DepartmentPathBtn_Click);
            DepartmentPath.Children.Add(btn);
            DepartmentPath.Children[DepartmentPath.Children.Count - 1].IsEnabled = false; /* 默认当前按钮不可用 */
            DepartmentPathScrollViewer.ScrollToRightEnd();
        }

        /// <summary>
        /// 删除最后按钮之后的所有按钮。
        /// </summary>
        /// <param name="deptId"></param>
        private void RemovePathButtonAfter(string deptId)
        {
            // 删除末尾之后的所有按钮
            int childrenCount = DepartmentPath.Children.Count;
            // Finds the button whose Tag equals deptId and removes every button after it. For
            // example, in [Root>, A>, B>, C], clicking A removes B and C, then turns "A>" into "A"
            // and disables it. If no button matches, index equals the count and nothing is
            // removed.
            if (childrenCount > 1)
            {
                int index = 0;
                for (; index < childrenCount; index++)
                {
                    if (DepartmentPath.Children[index] as Button != null)
                    {
                        if ((DepartmentPath.Children[index] as Button).Tag as string == deptId)
                        {
                            break;
                        }
                    }
                }

                if (index < childrenCount - 1)
                {
                    // (0)(1)(2)[3] 删除了2， 删除3.
                    DepartmentPath.Children.RemoveRange(index + 1, childrenCount - 1 - index);
                    // 将最后一个按钮设置为不可点击
                    Button last = DepartmentPath.Children[DepartmentPath.Children.Count - 1] as Button;
                    last.IsEnabled = false;
                    string content = last.Content as string;
                    if (!string.IsNullOrEmpty(content) && content.Last() == '>')
                    {
                        last.Content = content.Remove(content.Length - 1);
                    }
                }
            }
        }
        /// <summary>
        /// 部门路径按钮点击，切换并显示成员。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DepartmentPathBtn_Click(object sender, RoutedEventArgs e)
        {
            // The list is shown before the path is trimmed. Both use the same id string that
            // AddToDepartmentPath stored in the button's Tag.
            string deptId = (sender as Button).Tag as string;

            // 切换并显示部门成员
            OrganizationStructure dept = FindDepartmentById(OrganizationStructureTree, deptId);
            CurrentDepartment = dept;

            // 显示部门信息
            DisplayDepartmentContactList();

            // 同时删除之后的路径按钮
            RemovePathButtonAfter(deptId);
        }

        private void btnLoadMoreContacts_Click(object sender, RoutedEventArgs e)
        {
            // Without a current department, the root id is used. That key is only present when the
            // first load ran without a tree.
            uint deptId = kRootDepartmentId;
            if (CurrentDepartment != null)
            {
                deptId = CurrentDepartment.Id;
            }

            if (!CachedContactListData.ContainsKey(deptId))
            {
                NLog.LogManager.GetCurrentClassLogger().Error("load more cliced, but no cached data.");
                return;
            }

            var data = CachedContactListData[deptId];
            // More pages are requested only while the cache reports fewer pages than the server.
            // The next request is CachedPages + 1, which passes the page check in
            // GetContactListDataFromServer.
            if (data.CachedPages >= data.TotalPages)
            {
                NLog.LogManager.GetCurrentClassLogger().Error("load more cliced, cached data is incorrect.");
                return;
            }

            IsLoadingContacts = true;

            GetContactListDataFromServer(deptId, data.CachedPages + 1);
        }

        private void btnLoadMoreSearchResult_Click(object sender, RoutedEventArgs e)
        {
            IsInSearchingForContacts = true;
            // Requests the page after the last one received, for the last submitted text. New
            // results are appended to the current results.
            SearchContactsInServer(LastSearchText, SearchResultCurrentPageIndex + 1);
        }

        #endregion
        /// <summary>
        /// 设置呼叫按钮的名字（业务层可自定义）
        /// </summary>
        /// <param name="callBtnText"></param>
        public void SetCustomizeText(string callBtnText)
        {
            btnStartCall.Content = callBtnText;
        }

        /// <summary>
        /// 设置邀请加入会议时已经邀请的用户，不可取消邀请。
        /// </summary>
        /// <param name="contacts"></param>
        public void SetInitialSelectedContacts(List<ContactsItemModel> contacts)
        {
            // 先清除已选列表
            if (SelectedContactCollection != null && SelectedContactCollection.Count > 0)
            {
                // Check marks are cleared only in the department list before the selection is
                // replaced. The given contacts are then marked as selected in that list.
                foreach (var item in SelectedContactCollection)
                {
                    // 设置通讯录界面上的选择勾不可见
                    SetItemSelectedStateInContactsList(item.ImAccid, false);
                }
            }
            SelectedContactCollection.Clear();

            // 将最初已经邀请的会议加到已选列表中，但不可见勾
            if (contacts == null || contacts.Count <= 0)
            {
                return;
            }

            int index = 0;
            foreach (var contact in contacts)
            {
                int firstLetterBackgroundIndex = index % 8;
                index++;
                uint departmentId = 0;
                if (!uint.TryParse(contact.DeptId, out departmentId))
                {
                    departmentId = 0;
                }
                // The colour index cycles over the given contacts. Only the fields the selected
                // list and the invitation need are set.
                SelectedContactCollection.Add(new ContactsListItemModel()
                {
                    ImAccid = contact.ImAccid,
                    ContactName = contact.NickName,
                    FirstLetterBackground = firstLetterBackgroundColors[firstLetterBackgroundIndex],
                    UserId = contact.UserId
                });

                // 设置通讯录界面上的选择勾可见
                SetItemSelectedStateInContactsList(contact.ImAccid, true);
            }
        }

        /// <summary>
        /// 设置邀请参加会议的会议ID（服务器会议ID）
        /// </summary>
        /// <param name="virtualMeetingId"></param>
        public void SetVirtualMeetingId(uint virtualMeetingId)
        {
            // InviteSelectedContactToJoinMeeting sends this id with the invitation, so it must be
            // set before a call in InviteToJoin mode.
            VirtualMeetingId_ = virtualMeetingId;
        }

        /// <summary>
        /// 设置邀请人数限制
        /// </summary>
        public uint SelectLimit { get; set; }

        /// <summary>
        /// 会议虚拟Id
        /// </summary>
        uint VirtualMeetingId_;
    }
}
