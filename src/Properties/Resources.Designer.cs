namespace EtiqPro.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EtiqPro.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap AddKeyImage {
            get {
                object obj = ResourceManager.GetObject("AddKeyImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CloseImage {
            get {
                object obj = ResourceManager.GetObject("CloseImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Icon EtiqPro_blanc {
            get {
                object obj = ResourceManager.GetObject("EtiqPro_blanc", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Etiqpro_vert {
            get {
                object obj = ResourceManager.GetObject("Etiqpro_vert", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string EtiqProDemoTitleFormat {
            get {
                return ResourceManager.GetString("EtiqProDemoTitleFormat", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon EtiqproIcon {
            get {
                object obj = ResourceManager.GetObject("EtiqproIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string EtiqProLicenseTitleFormat {
            get {
                return ResourceManager.GetString("EtiqProLicenseTitleFormat", resourceCulture);
            }
        }
        
        internal static string EtiqProPublicKeyString {
            get {
                return ResourceManager.GetString("EtiqProPublicKeyString", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Logo_compagnons {
            get {
                object obj = ResourceManager.GetObject("Logo_compagnons", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
