/*
 * Resource dictionary that loads each source URI once and shares it. The first instance given a
 * URI loads it through the base Source and caches itself. Later instances with that URI merge the
 * cached dictionary instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace EtiqPro.Common.Controls
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Static, so every instance shares it, and entries are never removed.
        /// </summary>
        public static Dictionary<Uri, ResourceDictionary> _sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();
        private Uri _sourceUri;

        public new Uri Source
        {
            get
            {
                if (IsInDesignMode)
                    return base.Source;
                return _sourceUri;
            }
            set
            {
                _sourceUri = value;
                if (!_sharedDictionaries.ContainsKey(value))
                {
                    base.Source = value;
                    _sharedDictionaries.Add(value, this);
                }
                else
                    MergedDictionaries.Add(_sharedDictionaries[value]);
            }
        }

        public bool IsInDesignMode
        {
            get
            {
                // Reads the default metadata of the designer property, not a value set on this
                // instance.
                return (bool)DependencyPropertyDescriptor
                    .FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject))
                    .Metadata.DefaultValue;
            }
        }


    }
}
