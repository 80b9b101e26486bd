/*
 * Exception type with only a parameterless constructor, so it carries no message.
 */
using System;
namespace PelteMex.Services
{
    public class LoginCancelledException :Exception
    {
        public LoginCancelledException() : base()
        {

        }
    }
}
