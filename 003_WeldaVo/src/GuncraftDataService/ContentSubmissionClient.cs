namespace GuncraftDataService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ContentSubmissionClient : System.ServiceModel.ClientBase<IContentSubmission>, IContentSubmission {
        
        public ContentSubmissionClient() {
        }
        
        public ContentSubmissionClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ContentSubmissionClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ContentSubmissionClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ContentSubmissionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public GuncraftDataService.GetApprovedGunsResult[] GetApprovedGuns(string auth_token) {
            return base.Channel.GetApprovedGuns(auth_token);
        }
        
        public GuncraftDataService.GetApprovedSkinsResult[] GetApprovedSkins(string auth_token) {
            return base.Channel.GetApprovedSkins(auth_token);
        }
        
        public GuncraftDataService.PeerReviewObject[] GetPeerReviewList(string auth_token, GuncraftDataService.PeerReviewObject.ContentType content_type, int number_of_items) {
            return base.Channel.GetPeerReviewList(auth_token, content_type, number_of_items);
        }
        
        public void SubmitPeerReviews(string auth_token, GuncraftDataService.PeerReviewObject[] reviewed_objects) {
            base.Channel.SubmitPeerReviews(auth_token, reviewed_objects);
        }
        
        public void AddPeerContent(string auth_token, GuncraftDataService.PeerReviewObject.ContentType type, long content_id) {
            base.Channel.AddPeerContent(auth_token, type, content_id);
        }
        
        public void RemovePeerContent(string auth_token, GuncraftDataService.PeerReviewObject.ContentType type, long content_id) {
            base.Channel.RemovePeerContent(auth_token, type, content_id);
        }
        
        public GuncraftDataService.PeerReviewObject[] GetCommunityContentList(string auth_token, GuncraftDataService.PeerReviewObject.ContentType content_type, GuncraftDataService.PeerReviewObject.SubType sub_type, int number_of_items, int page_number) {
            return base.Channel.GetCommunityContentList(auth_token, content_type, sub_type, number_of_items, page_number);
        }
        
        public bool HasContentTypeWaitingApproval(string auth_token, GuncraftDataService.PeerReviewObject.ContentType content_type) {
            return base.Channel.HasContentTypeWaitingApproval(auth_token, content_type);
        }
    }
}
