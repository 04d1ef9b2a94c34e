/*
 * Binds the guest profile form to a GuestProfileModel. Name, birth date and gender properties read
 * through to the model and write straight into it. Commands open on-screen keyboards for each text
 * field, pick a gender, close the popup or save. Getters tolerate a missing model but setters
 * dereference it directly, so the constructor puts one in place when none exists.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.ViewModels
{
    internal class GuestProfileViewModel : BaseViewModel
    {
        public GuestProfileModel Model => base.Model as GuestProfileModel;
        
        public string BirthDate
        {
            get => Model?.BirthDate;
            set => Model.BirthDate = value;
        }

        public Gender Gender
        {
            // Falls back to Male when no model is attached, which also leaves MaleSelectCommand
            // disabled in that case.
            get => Model?.Gender ?? Gender.Male;
            set => Model.Gender = value;
        }

        public string FirstName
        {
            get => Model?.FirstName;
            set => Model.FirstName = value;
        }
        public string LastName
        {
            get => Model?.LastName;
            set => Model.LastName = value;
        }

        public string MiddleName
        {
            get => Model?.MiddleName;
            set => Model.MiddleName = value;
        }

        /// <summary>
        /// Each keyboard and action command is rebuilt on every property read, and does nothing
        /// when no model is attached.
        /// </summary>
        public RelayCommand BirthDateKeyboardCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Model?.ShowBirthDateKeyboard();
                });
            }
        }

        public RelayCommand FirstNameKeyboardCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Model?.ShowFirstNameKeyboard();
                });
            }
        }

        public RelayCommand LastNameKeyboardCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Model?.ShowLastNameKeyboard();
                });
            }
        }

        public RelayCommand MiddleNameKeyboardCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Model?.ShowMiddleNameKeyboard();
                });
            }
        }


        /// <summary>
        /// Enabled only while another gender is selected, so the button for the current choice is
        /// disabled; FemaleSelectCommand mirrors this for Female.
        /// </summary>
        public RelayCommand MaleSelectCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Model?.MaleSelect();
                },
                obj => Gender != Gender.Male);
            }
        }

        public RelayCommand FemaleSelectCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Model?.FemaleSelect();
                },
                obj => Gender != Gender.Female);
            }
        }

        public RelayCommand CloseCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Model?.ClosePopUp();
                });
            }
        }

        public RelayCommand SaveCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Model?.Save();
                });
            }
        }

        /// <summary>
        /// Keeps any model the base class already holds, and creates an empty GuestProfileModel
        /// only when there is none.
        /// </summary>
        public GuestProfileViewModel()
        {
            base.Model = base.Model ?? new GuestProfileModel();
        }
    }
}
