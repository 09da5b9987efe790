namespace GuncraftDataService {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="WeaponStatistics", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    public partial class WeaponStatistics : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int hitsField;

        private int killsField;

        private int shotsField;

        private int weapon_idField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int hits {
            get {
                return this.hitsField;
            }
            set {
                this.hitsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int kills {
            get {
                return this.killsField;
            }
            set {
                this.killsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int shots {
            get {
                return this.shotsField;
            }
            set {
                this.shotsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int weapon_id {
            get {
                return this.weapon_idField;
            }
            set {
                this.weapon_idField = value;
            }
        }
    }
}
