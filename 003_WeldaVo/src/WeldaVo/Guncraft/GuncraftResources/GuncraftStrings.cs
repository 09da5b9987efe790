namespace WeldaVo.Guncraft.GuncraftResources {
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class GuncraftStrings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal GuncraftStrings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WeldaVo.Guncraft.GuncraftResources.GuncraftStrings", typeof(GuncraftStrings).Assembly);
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

        internal static string Admins {
            get {
                return ResourceManager.GetString("Admins", resourceCulture);
            }
        }

        internal static string Bans {
            get {
                return ResourceManager.GetString("Bans", resourceCulture);
            }
        }

        internal static string ForcingStart {
            get {
                return ResourceManager.GetString("ForcingStart", resourceCulture);
            }
        }

        internal static string HasBeenBanned {
            get {
                return ResourceManager.GetString("HasBeenBanned", resourceCulture);
            }
        }

        internal static string HasBeenDemoted {
            get {
                return ResourceManager.GetString("HasBeenDemoted", resourceCulture);
            }
        }

        internal static string HasBeenUnbanned {
            get {
                return ResourceManager.GetString("HasBeenUnbanned", resourceCulture);
            }
        }

        internal static string NewMap {
            get {
                return ResourceManager.GetString("NewMap", resourceCulture);
            }
        }

        internal static string PromoteToAdmin {
            get {
                return ResourceManager.GetString("PromoteToAdmin", resourceCulture);
            }
        }

        internal static string VotedToKick {
            get {
                return ResourceManager.GetString("VotedToKick", resourceCulture);
            }
        }
    }
}
