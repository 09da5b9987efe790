namespace GuncraftDataService {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PeerReviewObject", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    public class PeerReviewObject : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataContractAttribute(Name="PeerReviewObject.ContentType", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum ContentType {
        }
        
        [System.Runtime.Serialization.DataContractAttribute(Name="PeerReviewObject.SubType", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum SubType {
        }
        
        [System.Runtime.Serialization.DataContractAttribute(Name="PeerReviewObject.Reason", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum Reason {
        }
        
        [System.Runtime.Serialization.DataContractAttribute(Name="PeerReviewObject.VoteType", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum VoteType {
        }
    }
}
