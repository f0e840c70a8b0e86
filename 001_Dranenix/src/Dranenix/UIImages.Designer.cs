namespace Dranenix {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UIImages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UIImages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dranenix.UIImages", typeof(UIImages).Assembly);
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
        
        internal static System.Drawing.Bitmap Atlantic_ClimVentil16px {
            get {
                object obj = ResourceManager.GetObject("Atlantic_ClimVentil16px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Atlantic_ClimVentil32px {
            get {
                object obj = ResourceManager.GetObject("Atlantic_ClimVentil32px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Atlantic_ESC_Collectif16px {
            get {
                object obj = ResourceManager.GetObject("Atlantic_ESC_Collectif16px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Atlantic_ESC_Collectif32px {
            get {
                object obj = ResourceManager.GetObject("Atlantic_ESC_Collectif32px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Bart16px {
            get {
                object obj = ResourceManager.GetObject("Bart16px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Bart32px {
            get {
                object obj = ResourceManager.GetObject("Bart32px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BIM16px {
            get {
                object obj = ResourceManager.GetObject("BIM16px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BIM32px {
            get {
                object obj = ResourceManager.GetObject("BIM32px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Icon_atlantic_2021_32 {
            get {
                object obj = ResourceManager.GetObject("Icon_atlantic_2021_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Icon_SA_32 {
            get {
                object obj = ResourceManager.GetObject("Icon_SA_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Icon_TG_32 {
            get {
                object obj = ResourceManager.GetObject("Icon_TG_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Icon_Norranor_2021_32 {
            get {
                object obj = ResourceManager.GetObject("Icon_Norranor_2021_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap info_2_32 {
            get {
                object obj = ResourceManager.GetObject("info_2_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Infos16px {
            get {
                object obj = ResourceManager.GetObject("Infos16px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Infos32px {
            get {
                object obj = ResourceManager.GetObject("Infos32px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Prescription16px {
            get {
                object obj = ResourceManager.GetObject("Prescription16px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Prescription32px {
            get {
                object obj = ResourceManager.GetObject("Prescription32px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
