/*
 * Event data carrying the new services status; only this assembly can set it.
 */
namespace PelteMex.Services
{
   public class ServicesStatusChangedEventArgs
   {
      public ServicesStatus Status { get; internal set; }
   }
}
