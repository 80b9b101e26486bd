/*
 * ExecutionTime has no data member attribute, so data contract serialization ignores it.
 */
using System;
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class OnlineServiceHealthResponse
    {
        public DateTime ExecutionTime { get; set; }
    }
}
