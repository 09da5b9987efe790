namespace GuncraftDataService {
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="FriendInfo")]
    public class FriendInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string friend_nameField;
        
        private GuncraftDataService.FriendInfo.FriendStatus friend_statusField;
        
        private string join_infoField;
        
        private string online_statusField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string friend_name {
            get {
                return this.friend_nameField;
            }
            set {
                this.friend_nameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GuncraftDataService.FriendInfo.FriendStatus friend_status {
            get {
                return this.friend_statusField;
            }
            set {
                this.friend_statusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string join_info {
            get {
                return this.join_infoField;
            }
            set {
                this.join_infoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string online_status {
            get {
                return this.online_statusField;
            }
            set {
                this.online_statusField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="FriendInfo.FriendStatus")]
        public enum FriendStatus : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Accepted = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Pending = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Blocked = 2,
        }
    }
}
