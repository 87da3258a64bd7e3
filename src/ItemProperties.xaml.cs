/*
 * Shows and edits the properties of one file or folder on an Android device through an AdbManager:
 * name, permission bits, MD5, size, parent folder and type. On load, three parallel queries run on
 * a worker thread and write their results back through the window's Dispatcher. The permission
 * query ticks check boxes whose Checked handlers add each bit's weight into OwneR, Group, Other,
 * UID, GID and Sticky, so those fields mirror the boxes. OK compares the boxes, the octal text box
 * and the title with their load state, then applies a chmod-style change and/or a rename while the
 * system partition is remounted read-write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ionic.Zip;
using DroidManager.Custom_Controls;
using System.Collections.Concurrent;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for ItemProperties.xaml
    /// </summary>
    public partial class ItemProperties : Window
    {
        /// <summary>
        /// Folder part of the item's path; getInfo and ChangePermissions join it directly to
        /// ItemName, so it must already end with a separator.
        /// </summary>
        private String _ItemDirectory;
        /// <summary>
        /// Octal text shown in txtManualPermission right after loading. OK compares against it to
        /// tell whether the user typed a value.
        /// </summary>
        private String tempString;

        public String ItemDirectory { get { return _ItemDirectory; } set { _ItemDirectory = value; } }

        private String _ItemName;
        private AdbManager _adb;
        public String ItemName { get { return _ItemName; } set { _ItemName = value; } }
        public AdbManager Adb { get { return _adb; } set { _adb = value; } }

        /// <summary>
        /// Holds the same four-digit text as tempString, captured when permissions are first shown.
        /// </summary>
        private string curretnPermissions;

        /// <summary>
        /// isChanged is set by every permission box handler and cleared once the load-time ticks
        /// have run. isHidden tracks whether the title currently carries a leading dot.
        /// </summary>
        private bool isChanged, isHidden;

        /// <summary>
        /// Four permission digits from Adb.getPermissions: owner, group, other, then the special
        /// digit at index 3.
        /// </summary>
        private List<Int32> lstPermissions;

        /// <summary>
        /// Running sums kept by the box handlers. OwneR, Group and Other add 4 for read, 2 for
        /// write and 1 for execute, so rw- gives 6. UID, GID and Sticky hold 4, 2 or 1 when their
        /// box is ticked and 0 otherwise.
        /// </summary>
        private Int32 OwneR, Group, Other, UID, GID, Sticky;

        /// <summary>
        /// Only stores its arguments; nothing is fetched until Window_Loaded runs.
        /// </summary>
        public ItemProperties(string itemDirectory, string itemName, AdbManager adb)
        {
            InitializeComponent();

            ItemDirectory = itemDirectory;
            ItemName = itemName;
            Adb = adb;
        }

        /// <summary>
        /// Fills the title, sets up the hidden-name box, then queues getInfo so the adb calls do
        /// not block the UI thread.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtTitle.Text = ItemName;
            // isHidden is set before the box is ticked. The tick raises chkMakeHidden_Checked,
            // which then sees isHidden already true and does not add a second dot to a name like
            // ".nomedia".
            if (txtTitle.Text.StartsWith("."))
            {
                isHidden = true;
                chkMakeHidden.IsChecked = true;
            }
            // Renaming to or from a dot name is offered only when the folder path contains
            // "sdcard".
            if (ItemDirectory.Contains("sdcard"))
            {
                chkMakeHidden.IsEnabled = true;
            }
            else
                chkMakeHidden.IsEnabled = false; 
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(getInfo));
        }
        

        /// <summary>
        /// Runs on a thread-pool thread. Parallel.Invoke blocks it until all three queries finish,
        /// and each query touches the UI only through Dispatcher.BeginInvoke.
        /// </summary>
        private void getInfo(object t)
        {
            // For example, "/sdcard/" and "DCIM/" give "/sdcard/DCIM/".
            String fullPath = String.Format("{0}{1}", ItemDirectory, ItemName);
            
            //OPTMIAZATION - Used TPL instead of Threadpool
            Parallel.Invoke( //run 3 operations in parallel
            () => //LAMBDA - Do some stuff virtually simulltaneously
            {
                // A trailing slash marks a folder. The second argument to getPermissions is true
                // exactly in that case.
                if (fullPath.EndsWith(@"/"))
                    lstPermissions = Adb.getPermissions(fullPath, true);
                else
                    lstPermissions = Adb.getPermissions(fullPath, false);

                // Indexes 0 to 3 are read without a length check, so getPermissions must return at
                // least four values.
                Int32 OwnerPermissions = lstPermissions[0];
                Int32 GroupPermissions = lstPermissions[1];
                Int32 OtherPermissions = lstPermissions[2];
                Int32 FirstByte = lstPermissions[3];


                //set up the permission things
                this.Dispatcher.BeginInvoke(new Action( () => 
                {
                    // showPermissions runs on the UI thread because it writes txtManualPermission
                    // and starts a storyboard directly.
                    showPermissions(OwnerPermissions, GroupPermissions, OtherPermissions, FirstByte);
                } ));


                
            },
            () => //LAMBDA - Do some stuff virtually simulltaneously
            {
                    // An empty or whitespace-only result is treated as a folder, since no checksum
                    // is available.
                    String md5 = Adb.getMD5Sum(ItemName, ItemDirectory);
                    // Both writes to blkMD5 are queued on the same dispatcher in order, so for a
                    // folder the placeholder text replaces the empty sum.
                    blkMD5.Dispatcher.BeginInvoke(new System.Action(() => { blkMD5.Text = md5; }));
                    
                    if(md5.Trim().Length.Equals(0))
                    {
                        blkMD5.Dispatcher.BeginInvoke(new System.Action(() => { blkMD5.Text = "Not available for folders"; }));
                        btnMD5Compare.Dispatcher.BeginInvoke(new System.Action(() => { btnMD5Compare.IsEnabled = false; }));
                    }
            },
            () => //LAMBDA - Do some stuff virtually simulltaneously
            {
                //File Size
                String size = Adb.getItemSize(ItemDirectory, ItemName);
                // Output containing "du" is taken as the size command failing, and a localized
                // "not available" text is shown instead.
                if (size.Contains("du"))
                {
                    blkFileSize.Dispatcher.BeginInvoke(new System.Action(() => { blkFileSize.Text = GlobalVariables.GetUIString("Header_NotAvailableForFolders"); }));
                }
                else
                {
                    blkFileSize.Dispatcher.BeginInvoke(new System.Action(() => { blkFileSize.Text = size; }));
                }
                blkParentDir.Dispatcher.BeginInvoke(new System.Action(() => { blkParentDir.Text = ItemDirectory; }));

            

                // The type is judged only by a trailing slash on the name, not by a device query.
                if (ItemName.EndsWith(@"/"))
                    blkType.Dispatcher.BeginInvoke(new System.Action(() => { blkType.Text = GlobalVariables.GetUIString("Header_Dir"); }));
                else
                    blkType.Dispatcher.BeginInvoke(new System.Action(() => { blkType.Text =  GlobalVariables.GetUIString("Header_File"); }));

            });
        }

        /// <summary>
        /// Called on the UI thread. The Show methods only queue box changes, so the boxes and the
        /// sums they feed are updated after this method returns.
        /// </summary>
        private void showPermissions(Int32 OwnerPermissions, Int32 GroupPermissions, Int32 OtherPermissions, Int32 FirstByte)
        {

            //OPTIMIZATION - Use parallel tasks
            Parallel.Invoke( //run these operations in parallel
                () => { ShowOwner(OwnerPermissions); },
                () => { ShowGroup(GroupPermissions); },
                () => { ShowOthers(OtherPermissions); },
                () => { ShowFirstByte(FirstByte); }
                );

            // The text is the special digit followed by owner, group and other. For example, 0, 7,
            // 5, 5 gives "0755". The same text is kept in tempString for later comparison.
            this.tempString = txtManualPermission.Text = string.Format("{0}{1}{2}{3}",
                FirstByte, OwnerPermissions, GroupPermissions, OtherPermissions);
            this.curretnPermissions = txtManualPermission.Text;
            // The boxes are ticked by the calls queued above; their Checked handlers set isChanged,
            // so it is cleared once they have run, and only the user's changes count.
            this.Dispatcher.BeginInvoke(new Action(() => { isChanged = false; }));
            // The storyboard is looked up by key in the window resources and played once
            // permissions are shown. The element named grid is then hidden.
            this.BeginStoryboard(this.Resources["DoneLoading"] as System.Windows.Media.Animation.Storyboard);
            grid.Visibility = System.Windows.Visibility.Hidden; 
        }

        //deal with owners permissions
        private void ShowOwner(Int32 OwnerPermissions)
        {
            // Maps one octal digit to the owner boxes: O1 is read (4), O2 is write (2), O3 is
            // execute (1). For 5, O1 and O3 are ticked, so O1_Checked and O3_Checked bring OwneR
            // to 4 + 1 = 5. A value of 0 or one outside 1 to 7 ticks nothing.
            switch (OwnerPermissions)
            {
                case 1: //--x
                    O3.Dispatcher.BeginInvoke(new Action(() => { O3.IsChecked = true; }));
                    break;
                case 2: //-w-
                    O2.Dispatcher.BeginInvoke(new Action(() => { O2.IsChecked = true; }));
                    break;
                case 3: //-wx
                    O2.Dispatcher.BeginInvoke(new Action(() => { O2.IsChecked = true; }));
                    O3.Dispatcher.BeginInvoke(new Action(() => { O3.IsChecked = true; }));
                    break;
                case 4: //r--
                    O1.Dispatcher.BeginInvoke(new Action(() => { O1.IsChecked = true; }));
                    break;
                case 5: //r-x
                    O1.Dispatcher.BeginInvoke(new Action(() => { O1.IsChecked = true; }));
                    O3.Dispatcher.BeginInvoke(new Action(() => { O3.IsChecked = true; }));
                    break;
                case 6: //rw-
                    O1.Dispatcher.BeginInvoke(new Action(() => { O1.IsChecked = true; }));
                    O2.Dispatcher.BeginInvoke(new Action(() => { O2.IsChecked = true; }));
                    break;
                case 7: //rwx
                    O1.Dispatcher.BeginInvoke(new Action(() => { O1.IsChecked = true; }));
                    O2.Dispatcher.BeginInvoke(new Action(() => { O2.IsChecked = true; }));
                    O3.Dispatcher.BeginInvoke(new Action(() => { O3.IsChecked = true; }));
                    break;

            }
        }

        //deal with group
        private void ShowGroup(Int32 GroupPermissions)
        {
            // Same digit mapping for the group boxes: checkBox1 is read, checkBox2 is write,
            // checkBox3 is execute.
            switch (GroupPermissions)
            {
                case 1: //--x
                    checkBox3.Dispatcher.BeginInvoke(new Action(() => { checkBox3.IsChecked = true; }));
                    break;
                case 2: //-w-
                    checkBox2.Dispatcher.BeginInvoke(new Action(() => { checkBox2.IsChecked = true; }));
                    break;
                case 3: //-wx
                    checkBox2.Dispatcher.BeginInvoke(new Action(() => { checkBox2.IsChecked = true; }));
                    checkBox3.Dispatcher.BeginInvoke(new Action(() => { checkBox3.IsChecked = true; }));
                    break;
                case 4: //r--
                    checkBox1.Dispatcher.BeginInvoke(new Action(() => { checkBox1.IsChecked = true; }));
                    break;
                case 5: //r-x
                    checkBox1.Dispatcher.BeginInvoke(new Action(() => { checkBox1.IsChecked = true; }));
                    checkBox3.Dispatcher.BeginInvoke(new Action(() => { checkBox3.IsChecked = true; }));
                    break;
                case 6: //rw-
                    checkBox1.Dispatcher.BeginInvoke(new Action(() => { checkBox1.IsChecked = true; }));
                    checkBox2.Dispatcher.BeginInvoke(new Action(() => { checkBox2.IsChecked = true; }));
                    break;
                case 7: //rwx
                    checkBox1.Dispatcher.BeginInvoke(new Action(() => { checkBox1.IsChecked = true; }));
                    checkBox2.Dispatcher.BeginInvoke(new Action(() => { checkBox2.IsChecked = true; }));
                    checkBox3.Dispatcher.BeginInvoke(new Action(() => { checkBox3.IsChecked = true; }));
                    break;
            }
        }

        //deal with others
        private void ShowOthers(Int32 OtherPermissions)
        {
            // Same digit mapping for the other boxes: checkBox4 is read, checkBox5 is write,
            // checkBox6 is execute.
            switch (OtherPermissions)
            {
                case 1: //--x
                    checkBox6.Dispatcher.BeginInvoke(new Action(() => { checkBox6.IsChecked = true; }));
                    break;
                case 2: //-w-
                    checkBox5.Dispatcher.BeginInvoke(new Action(() => { checkBox5.IsChecked = true; }));
                    break;
                case 3: //-wx
                    checkBox5.Dispatcher.BeginInvoke(new Action(() => { checkBox5.IsChecked = true; }));
                    checkBox6.Dispatcher.BeginInvoke(new Action(() => { checkBox6.IsChecked = true; }));
                    break;
                case 4: //r--
                    checkBox4.Dispatcher.BeginInvoke(new Action(() => { checkBox4.IsChecked = true; }));
                    break;
                case 5: //r-x
                    checkBox4.Dispatcher.BeginInvoke(new Action(() => { checkBox4.IsChecked = true; }));
                    checkBox6.Dispatcher.BeginInvoke(new Action(() => { checkBox6.IsChecked = true; }));
                    break;
                case 6: //rw-
                    checkBox4.Dispatcher.BeginInvoke(new Action(() => { checkBox4.IsChecked = true; }));
                    checkBox5.Dispatcher.BeginInvoke(new Action(() => { checkBox5.IsChecked = true; }));
                    break;
                case 7: //rwx
                    checkBox4.Dispatcher.BeginInvoke(new Action(() => { checkBox4.IsChecked = true; }));
                    checkBox5.Dispatcher.BeginInvoke(new Action(() => { checkBox5.IsChecked = true; }));
                    checkBox6.Dispatcher.BeginInvoke(new Action(() => { checkBox6.IsChecked = true; }));
                    break;

            }
        }


        //deal with the first pass
        private void ShowFirstByte(Int32 FirstByte)
        {
            // The special digit is split as setuid 4, setgid 2 and sticky 1, matching the values
            // the chkBox handlers store. For example, 6 ticks UID and GID and clears Sticky. Any
            // value outside 0 to 7 leaves the three boxes as they are.
            switch (FirstByte)
            {
                case 0:
                    chkBoxGID.Dispatcher.BeginInvoke(new Action(() => { chkBoxGID.IsChecked = false; }));
                    chkBoxUID.Dispatcher.BeginInvoke(new Action(() => { chkBoxUID.IsChecked = false; }));
                    chkBoxSticky.Dispatcher.BeginInvoke(new Action(() => { chkBoxSticky.IsChecked = false; }));
                    break;
                case 1:
                    chkBoxGID.Dispatcher.BeginInvoke(new Action(() => { chkBoxGID.IsChecked = false; }));
                    chkBoxUID.Dispatcher.BeginInvoke(new Action(() => { chkBoxUID.IsChecked = false; }));
                    chkBoxSticky.Dispatcher.BeginInvoke(new Action(() => { chkBoxSticky.IsChecked = true; }));
                    break;
                case 2:
                    chkBoxGID.Dispatcher.BeginInvoke(new Action(() => { chkBoxGID.IsChecked = true; }));
                    chkBoxUID.Dispatcher.BeginInvoke(new Action(() => { chkBoxUID.IsChecked = false; }));
                    chkBoxSticky.Dispatcher.BeginInvoke(new Action(() => { chkBoxSticky.IsChecked = false; }));
                    break;
                case 3:
                    chkBoxGID.Dispatcher.BeginInvoke(new Action(() => { chkBoxGID.IsChecked = true; }));
                    chkBoxUID.Dispatcher.BeginInvoke(new Action(() => { chkBoxUID.IsChecked = false; }));
                    chkBoxSticky.Dispatcher.BeginInvoke(new Action(() => { chkBoxSticky.IsChecked = true; }));
                    break;
                case 4:
                    chkBoxGID.Dispatcher.BeginInvoke(new Action(() => { chkBoxGID.IsChecked = false; }));
                    chkBoxUID.Dispatcher.BeginInvoke(new Action(() => { chkBoxUID.IsChecked = true; }));
                    chkBoxSticky.Dispatcher.BeginInvoke(new Action(() => { chkBoxSticky.IsChecked = false; }));
                    break;
                case 5:
                    chkBoxGID.Dispatcher.BeginInvoke(new Action(() => { chkBoxGID.IsChecked = false; }));
                    chkBoxUID.Dispatcher.BeginInvoke(new Action(() => { chkBoxUID.IsChecked = true; }));
                    chkBoxSticky.Dispatcher.BeginInvoke(new Action(() => { chkBoxSticky.IsChecked = true; }));
                    break;
                case 6:
                    chkBoxGID.Dispatcher.BeginInvoke(new Action(() => { chkBoxGID.IsChecked = true; }));
                    chkBoxUID.Dispatcher.BeginInvoke(new Action(() => { chkBoxUID.IsChecked = true; }));
                    chkBoxSticky.Dispatcher.BeginInvoke(new Action(() => { chkBoxSticky.IsChecked = false; }));
                    break;
                case 7:
                    chkBoxGID.Dispatcher.BeginInvoke(new Action(() =>{ chkBoxGID.IsChecked = true; }));
                    chkBoxUID.Dispatcher.BeginInvoke(new Action(() => { chkBoxUID.IsChecked = true; }));
                    chkBoxSticky.Dispatcher.BeginInvoke(new Action(() => { chkBoxSticky.IsChecked = true; }));
                    break;
            }
        }

        /*
         * When any permission is checked we want the change user bool
         * to change to true for any combination the change checked to do an if
         * not checked to take them away
         * Owner permissions
         */
        #region Owner Checks
        private void O1_Checked(object sender, RoutedEventArgs e)
        {
            // Each handler pair adds and removes the same weight, so OwneR stays equal to the sum
            // of the ticked owner boxes.
            OwneR = OwneR + 4;
            isChanged = true;
        }
        private void O1_Unchecked(object sender, RoutedEventArgs e)
        {
            OwneR = OwneR - 4;
            isChanged = true;
        }
        private void O2_Checked(object sender, RoutedEventArgs e)
        {
            OwneR = OwneR + 2;
            isChanged = true;
        }
        private void O2_Unchecked(object sender, RoutedEventArgs e)
        {
            OwneR = OwneR - 2;
            isChanged = true;
        }
        private void O3_Checked(object sender, RoutedEventArgs e)
        {
            OwneR = OwneR + 1;
            isChanged = true;
        }
        private void O3_Unchecked(object sender, RoutedEventArgs e)
        {
            OwneR = OwneR - 1;
            isChanged = true;
        }
        #endregion


        
        #region Group Checks
        /// <summary>
        /// Group box handlers keep Group equal to the sum of 4, 2 and 1 for the ticked group boxes.
        /// </summary>
        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            Group = Group + 4;
            isChanged = true;
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            Group = Group - 4;
            isChanged = true;
        }
        private void checkBox2_Checked(object sender, RoutedEventArgs e)
        {
            Group = Group + 2;
            isChanged = true;
        }

        private void checkBox2_Unchecked(object sender, RoutedEventArgs e)
        {
            Group = Group - 2;
            isChanged = true;
        }

        private void checkBox3_Checked(object sender, RoutedEventArgs e)
        {
            Group = Group + 1;
            isChanged = true;
        }

        private void checkBox3_Unchecked(object sender, RoutedEventArgs e)
        {
            Group = Group - 1;
            isChanged = true;
        }
        #endregion

        #region Other Checks
        /// <summary>
        /// Other box handlers keep Other equal to the sum of 4, 2 and 1 for the ticked other boxes.
        /// </summary>
        private void checkBox4_Checked(object sender, RoutedEventArgs e)
        {
            Other = Other + 4;
            isChanged = true;
        }

        private void checkBox4_Unchecked(object sender, RoutedEventArgs e)
        {
            Other = Other - 4;
            isChanged = true;
        }
        private void checkBox5_Checked(object sender, RoutedEventArgs e)
        {
            Other = Other + 2;
            isChanged = true;
        }

        private void checkBox5_Unchecked(object sender, RoutedEventArgs e)
        {
            Other = Other - 2;
            isChanged = true;
        }

        private void checkBox6_Checked(object sender, RoutedEventArgs e)
        {
            Other = Other + 1;
            isChanged = true;
        }

        private void checkBox6_Unchecked(object sender, RoutedEventArgs e)
        {
            Other = Other - 1;
            isChanged = true;
        }
        #endregion 


        /// <summary>
        /// Builds the four-digit mode from the sums and saves it to
        /// AppSettings.Default.Permissions. It then applies either the octal text or setPermissions
        /// while the system is remounted read-write.
        /// </summary>
        private void ChangePermissions()
        {
            // The special digit is the sum of the three flags. For example, UID 4 plus Sticky 1
            // gives 5, and with rwx r-x r-x the saved text is "5755".
            int firstPos = GID + UID + Sticky;
            AppSettings.Default.Permissions = firstPos.ToString() + OwneR.ToString() + Group.ToString() + Other.ToString();
            AppSettings.Default.Save();

            Adb.RemountSystemRW();

            //use manual
            if (txtManualPermission.Text != string.Format("{0}{1}{2}{3}", firstPos.ToString(), OwneR.ToString(), Group.ToString(), Other.ToString()))
            {
                // A value typed over the one shown on load is applied as typed; otherwise the box
                // takes the value built from the check boxes.
                if (txtManualPermission.Text == tempString)
                    txtManualPermission.Text = string.Format("{0}{1}{2}{3}", firstPos.ToString(), OwneR.ToString(), Group.ToString(), Other.ToString());//update the text in the box to match whats changed
                // The octal text is parsed as a decimal integer, so "0755" becomes 755 before
                // being handed to setPermissionsByDigit. If the text is not a number, no call is
                // made, ReturnResult stays empty and the window closes.
                Int32 result;

                String ReturnResult = "";
                if (int.TryParse(txtManualPermission.Text, out result))
                {
                    Int32 fourdigit = Int32.Parse(txtManualPermission.Text);
                    ReturnResult = Adb.setPermissionsByDigit(Adb.AndroidDevice(),
                        ItemDirectory + ItemName, fourdigit);
                }

                //If return didnt work
                if (ReturnResult.Length > 0)
                {
                    // Any non-empty text returned by the device command is shown and the window
                    // stays open.
                    MessageBox.Show(@"Result: " + "\n" + ReturnResult, "Permission Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    Close(); // we dont have to do the above code anymore
                }
            }
            //left the same
            else
            {
                // When the text box matches the digits built from the boxes, this call receives
                // only the device and the path.
                Adb.setPermissions(Adb.AndroidDevice(),
                    ItemDirectory + ItemName);
                Close();
            }
            // Close does not end this method, so the partition is remounted read-only even after
            // the window has closed.
            Adb.RemountSystemRO();
        }

        /// <summary>
        /// Closes without applying anything.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region OK and Cancel
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // With no box changed, no octal value typed and no new name, OK simply closes without
            // touching the device.
            if (isChanged || txtManualPermission.Text != tempString || txtTitle.Text != ItemName)
            {
                // The remount comes before both the permission step and the rename, which each
                // also remount on their own.
                Adb.RemountSystemRW();
                // The permission step runs when a box was changed and all three class digits are
                // non-zero, or when the octal text differs from its text on load. The & operators
                // bind tighter than && and ||, so the three digit tests are grouped together.
                if (isChanged && OwneR != 0 & Group != 0 & Other != 0 || txtManualPermission.Text != tempString) //make sure they're okay first, they cant be zero.
                    ChangePermissions();

                // A changed title, including a dot added or removed by chkMakeHidden, is applied
                // as a rename within the same folder.
                if (txtTitle.Text != ItemName)
                {
                    Adb.RemountSystemRW();
                    Adb.RenameItem(ItemDirectory + ItemName,
                        ItemDirectory + txtTitle.Text);
                    Adb.RemountSystemRO();
                    Close();
                }
                else
                {
                    Close();
                }
                // Runs after Close has already been called on both branches above.
                Adb.RemountSystemRO();
            }
            else
                Close();
        }
        #endregion

        #region Other Permissions
        /// <summary>
        /// setuid box: UID holds 4 or 0 and feeds the special digit in ChangePermissions.
        /// </summary>
        private void chkBoxUID_Checked(object sender, RoutedEventArgs e)
        {
            UID = 4;
            isChanged = true;
        }

        private void chkBoxUID_Unchecked(object sender, RoutedEventArgs e)
        {
            UID = 0;
            isChanged = true;
        }

        /// <summary>
        /// setgid box: GID holds 2 or 0.
        /// </summary>
        private void chkBoxGID_Checked(object sender, RoutedEventArgs e)
        {
            GID = 2;
            isChanged = true;
        }

        private void chkBoxGID_Unchecked(object sender, RoutedEventArgs e)
        {
            GID = 0;
            isChanged = true;
        }

        /// <summary>
        /// Sticky box: Sticky holds 1 or 0.
        /// </summary>
        private void chkBoxSticky_Checked(object sender, RoutedEventArgs e)
        {
            Sticky = 1;
            isChanged = true;
        }

        private void chkBoxSticky_Unchecked(object sender, RoutedEventArgs e)
        {
            Sticky = 0;
            isChanged = true;
        }
        #endregion

        /// <summary>
        /// Escape closes the window without applying changes.
        /// </summary>
        private void Window_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void btnMD5Compare_Click(object sender, RoutedEventArgs e)
        {
            // The MD5 text and the current title go to the comparison dialog. The title may
            // already have been edited, and for folders the MD5 text is the placeholder.
            Compare_MD5 comapreMD5 = new Compare_MD5(blkMD5.Text, txtTitle.Text);
            comapreMD5.ShowDialog();
        }

        /// <summary>
        /// Prepends a dot once. The isHidden guard stops a second dot when the box is ticked during
        /// load.
        /// </summary>
        private void chkMakeHidden_Checked(object sender, RoutedEventArgs e)
        {
            if (!isHidden)
            {
                txtTitle.Text = "." + txtTitle.Text;
                isHidden = true;
            }
        }

        /// <summary>
        /// Removes the first character, which isHidden shows to be the dot. For example, ".nomedia"
        /// becomes "nomedia".
        /// </summary>
        private void chkMakeHidden_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isHidden)
            {
                txtTitle.Text = txtTitle.Text.Substring(1);
                isHidden = false;
            }
        }


        /// <summary>
        /// Same as button2_Click: closes with nothing applied.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
