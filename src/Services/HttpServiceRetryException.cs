/*
 * Raised after a successful sign-in when the failed request had no URL to resend.
 */
using System;

namespace PelteMex.Services
{
  public class HttpServiceRetryException : Exception
  {
    public HttpServiceRetryException(string message) : base(message) { }
  }
}
