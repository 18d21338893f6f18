/*
 * Reads a status from a finished WWW request: 200 when there is no error text, else the first run
 * of digits in the error ("404 Not Found" gives 404), otherwise -1.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace GarraVel
{
    public static class WWWExtensions
    {
	    public static int GetStatusCode(this WWW webRequest)
	    {
            if (webRequest.isDone)
            {
	            string error = webRequest.error;
	            if (string.IsNullOrEmpty(error))
	                return 200;

	            Match match = Regex.Match(error, @"([0-9]+)");
	            if (match.Success && int.TryParse(match.Groups[1].Value, out int result))
	                return result;
            }

            return -1;
	    }
        
    }
}
