/*
 * Checklist item holding a display title, an optional description, a key and a selection flag,
 * plus a flag telling whether anything changed since creation or the last SetDirty(false). Every
 * setter marks the item dirty even when the new value equals the old one, so reassigning a value
 * still counts as a change. Both constructors write isSelected straight to the field and clear the
 * flag last, so each item starts clean even though the Title, Description and Key setters mark it
 * dirty.
 */
using EtiqPro.Common.Interface;
using GalaSoft.MvvmLight;

namespace EtiqPro.ViewModel
{
    public sealed class SelectedTitleViewModel : ViewModelBase, IDirty
    {
        private string title = string.Empty;
        private string description = string.Empty;
        private bool isSelected = false;
        private string key = string.Empty;
        private bool _isDirty;

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                this.RaisePropertyChanged(() => this.Title);
                SetDirty(true);
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                this.RaisePropertyChanged(() => this.Description);
                SetDirty(true);
            }
        }

        /// <summary>
        /// The owning editor's IsDirty reads the flag set here, so ticking and then unticking an
        /// item still leaves it dirty until SetDirty(false) is called.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                isSelected = value;
                this.RaisePropertyChanged(() => this.IsSelected);
                SetDirty(true);
            }
        }

        public string Key
        {
            get
            {
                return key;
            }

            set
            {
                key = value;
                this.RaisePropertyChanged(() => this.Key);
                SetDirty(true);
            }
        }

        /// <summary>
        /// Title and Key go through their setters, which mark the item dirty, so SetDirty(false)
        /// must run last.
        /// </summary>
        public SelectedTitleViewModel(string title, bool isSelected, string key)
        {
            Title = title;
            this.isSelected = isSelected;
            Key = key;
            SetDirty(false);
        }

        /// <summary>
        /// Same as the other constructor but also sets Description, again clearing the flag last.
        /// </summary>
        public SelectedTitleViewModel(string title, string description, bool isSelected, string key)
        {
            Title = title;
            Description = description;
            this.isSelected = isSelected;
            Key = key;
            SetDirty(false);
        }

        public bool IsDirty()
        {
            return _isDirty;
        }

        public void SetDirty(bool isDirty)
        {
            _isDirty = isDirty;
        }
    }
}
