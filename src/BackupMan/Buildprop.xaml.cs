/*
 * Lets the user pick which build.prop lines to back up. lst1 shows the lines supplied through
 * lstValues, and lst2 holds the chosen ones. Each add, remove or select-all handler changes lst2
 * and then calls getValues, which rebuilds FinalValues from lst2, so FinalValues mirrors lst2
 * after each of those steps. BackUpBuild follows checkBox1. The caller must fill lstValues before
 * the control loads, since it is bound only at load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace DroidManager.BackupMan
{
    /// <summary>
    /// Interaction logic for Buildprop.xaml
    /// </summary>
    public partial class Buildprop : UserControl
    {
        #region Variables

        private List<string> lstvalues;
        private List<string> finalValues;
       
        /// <summary>
        /// This is true only after btnAll_Click has copied every line; Loaded, remove and reset set
        /// it back to false.
        /// </summary>
        public bool AllBuildValues = new bool();
    
        private bool backupBuild;
        #endregion Variables


        #region Properties
     
        public List<string> lstValues
        {
            get { return lstvalues; }
            set { lstvalues = value; }
        }


        public List<string> FinalValues
        {
            get { return finalValues; }
            set { finalValues = value; }
        }

      

        public bool BackUpBuild
        {
            get { return backupBuild; }
            set { backupBuild = value; }
        }

        #endregion Properties

        public Buildprop()
        {
            InitializeComponent();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                BackUpBuild = true;
                AllBuildValues = false;
                // This binds the list as it is at load time, and a null list leaves lst1 empty.
                lst1.ItemsSource = lstValues;
            }
            catch (Exception)
            {
                lst1.Items.Add("Failed To Get Build.prop File");
                
            }


        }

        private void btnAddSelected_Click(object sender, RoutedEventArgs e)
        {
           


            foreach (string S in lst1.SelectedItems)
            {
                // Contains keeps a line from being added twice, so selecting a line that is
                // already chosen adds nothing.
                if (!lst2.Items.Contains(S))
                {
                    lst2.Items.Add(S);
                }

            }
            getValues();
        }

        /// <summary>
        /// It collects the build.prop values selected for back up.
        /// </summary>
        private void getValues()
        {

            try
            {
                // A new list is made on each call, so a list a caller got earlier is not changed.
                // Lines are stored as their ToString text.
                FinalValues = new List<string>();
                foreach (var item in lst2.Items)
                {

                    FinalValues.Add(item.ToString());

                }
            }
            catch (Exception)
            {
            }

        }

        private void btnRemoveSelected_Click(object sender, RoutedEventArgs e)
        {
            lst2.Items.RemoveAt(lst2.SelectedIndex);
            AllBuildValues = false;
            getValues();
        }

        private void btnAll_Click(object sender, RoutedEventArgs e)
        {
            if (lst2.Items.Count > 0)
            {
                // Clearing first stops lines from being doubled when select-all is pressed again.
                lst2.Items.Clear();
            }
            foreach (var item in lst1.Items)
            {

                lst2.Items.Add(item);

            }
            // getValues below replaces this with a new list copied from lst2, so FinalValues does
            // not end up as the same list object as lstValues.
            FinalValues = lstValues;
            AllBuildValues = true;
            btnReset.IsEnabled = true;
            getValues();

        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            if (lst2.Items.Count > 0)
            {
                lst2.Items.Clear();
            }

            AllBuildValues = false;
            // After a reset FinalValues is null rather than empty, until the next add calls
            // getValues.
            FinalValues = null;
        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BackUpBuild = true;
                grid1.IsEnabled = true;
            }

            catch (Exception)
            {
            }
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                BackUpBuild = false;
                grid1.IsEnabled = false;
            }

            catch (Exception)
            {
            }
        }

        private void lst1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // This uses the same duplicate check as btnAddSelected_Click, applied to the
            // double-clicked line.
            if (!lst2.Items.Contains(lst1.SelectedItem)) lst2.Items.Add(lst1.SelectedItem);
            getValues();
        }

        private void lst1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try

            {
                if (lst1.SelectedItem != null)
                {

                    btnAddSelected.IsEnabled = true;

                }

                else btnAddSelected.IsEnabled = false;
            }
            catch (Exception)
            {
            }
        }

        private void lst2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                if (lst2.SelectedItem != null)
                {

                    btnRemoveSelected.IsEnabled = true;

                    // Reset is enabled only while a chosen line is selected. It is disabled again
                    // when the selection clears, even after select-all enabled it.
                    btnReset.IsEnabled = true;


                }

                else
                {
                    btnRemoveSelected.IsEnabled = false;

                    btnReset.IsEnabled = false;
                }

            }
            catch (Exception)
            {
            }
        }
    }
}
