namespace AlnoZa.Troubleshooter.Properties {
    /// <summary>
    ///   The pictures of the Troubleshooter window (Resources.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AlnoZa.Troubleshooter.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap ok {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ok")));
            }
        }
        
        internal static System.Drawing.Bitmap fail {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("fail")));
            }
        }
        
        internal static System.Drawing.Bitmap Disable_Avg {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Disable_Avg")));
            }
        }
        
        internal static System.Drawing.Bitmap Avast {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Avast")));
            }
        }
        
        internal static System.Drawing.Bitmap McAfee {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("McAfee")));
            }
        }
        
        internal static System.Drawing.Bitmap Webroot {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Webroot")));
            }
        }
        
        internal static System.Drawing.Bitmap facebook {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("facebook")));
            }
        }
        
        internal static System.Drawing.Bitmap forum {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("forum")));
            }
        }
        
        internal static System.Drawing.Bitmap support {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("support")));
            }
        }
    }
}
