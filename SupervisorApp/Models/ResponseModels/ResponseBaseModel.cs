/*
 * Common fields of server responses.
 */
using System;
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models.ResponseModels
{
    [Preserve(AllMembers = true)]
    public class ResponseBaseModel
    {
        /// <summary>
        /// Success needs Status to be exactly "SUCCESS"; the comparison is case-sensitive.
        /// </summary>
        public bool Success => Status == "SUCCESS";
        public Guid Value { get; set; }
        public string Message { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;

    }
}
