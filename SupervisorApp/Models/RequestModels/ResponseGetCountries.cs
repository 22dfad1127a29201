/*
 * Country list response; the list starts empty, so it is non-null when the payload omits it.
 */
using System.Collections.Generic;
using SupervisorApp.Models.ResponseModels;

namespace SupervisorApp.Models.RequestModels
{
    public class ResponseGetCountries : ResponseBaseModel
    {
        public List<Country> CountriesList { get; set; } = new List<Country>();
    }
}
