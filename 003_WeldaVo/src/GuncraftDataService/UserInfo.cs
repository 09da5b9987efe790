namespace GuncraftDataService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="UserInfo")]
    public class UserInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string user_nameField;
        
        private byte[] user_passwordField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string user_name {
            get {
                return this.user_nameField;
            }
            set {
                this.user_nameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] user_password {
            get {
                return this.user_passwordField;
            }
            set {
                this.user_passwordField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="UserInfo.Client")]
        public enum Client : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Bravelin = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Desura = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Steam = 2,
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="UserInfo.GameStatus")]
        public enum GameStatus : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InMenu = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InGame = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InGameLobby = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InMainLobby = 3,
        }
    }
}
