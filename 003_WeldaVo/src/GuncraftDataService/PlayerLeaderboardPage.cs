namespace GuncraftDataService {
    using System.Runtime.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PlayerLeaderboardPage", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    public class PlayerLeaderboardPage : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool next_pageField;
        
        private int page_numberField;
        
        private int page_sizeField;
        
        private bool prev_pageField;
        
        private PlayerLeaderboardRank[] rankingsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool next_page {
            get {
                return this.next_pageField;
            }
            set {
                this.next_pageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int page_number {
            get {
                return this.page_numberField;
            }
            set {
                this.page_numberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int page_size {
            get {
                return this.page_sizeField;
            }
            set {
                this.page_sizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool prev_page {
            get {
                return this.prev_pageField;
            }
            set {
                this.prev_pageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public PlayerLeaderboardRank[] rankings {
            get {
                return this.rankingsField;
            }
            set {
                this.rankingsField = value;
            }
        }
    }
}
