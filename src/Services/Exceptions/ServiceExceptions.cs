namespace PelteMex.Services.Exceptions
{
    // ActivityService and UserInformation import this namespace. The exceptions the services throw
    // and catch (HttpServiceRetryException, LoginCancelledException) stand in PelteMex.Services,
    // so it declares no type of its own.
}
