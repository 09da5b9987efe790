using System;
using GuncraftDataService;
using System.ServiceModel;

[ServiceContract]
public interface IRegistration
{
    /// <summary>
    /// Request for a person to sign up for Guncraft.
    /// </summary>
    /// <param name="Registration">All info on the potential user.</param>
    /// <returns>auth_token for a User to access information on the system. NULL if unsuccessful.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the chosen username or email are already taken</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IRegistration/SubmitRegistrationCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string SubmitRegistration(RegistrationInfo Registration);
}
