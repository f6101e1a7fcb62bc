/*
 * Splits a query string into name/value pairs and returns the value of the first pair with a
 * wanted name. The public methods use this to read the token and token secret.
 */
using System;
using System.Collections.Generic;

sealed class QueryStringParser
{
    #region Generators

    static List<FieldChange> QueryStringToNameValuePairs(string queryString)
    {
        // A null or empty query yields no pairs, so lookups return an empty string.
        if (string.IsNullOrEmpty(queryString))
            return new List<FieldChange>();
        var pairs = new List<FieldChange>();
        foreach (string keyval in queryString.Split('&'))
        {
            // A piece without '=' becomes a name with an empty value, so a bare flag still matches
            // by name.
            if (keyval.IndexOf("=") > -1)
            {
                var split = keyval.Split('=');
                pairs.Add(new FieldChange(split[0], split[1]));
            }
            else
                pairs.Add(new FieldChange(keyval, string.Empty));
        }
        return pairs;
    }
    /// <summary>
    /// Matching uses ordinal, case-sensitive string equality, and the first match wins. A missing
    /// name and an empty value both return string.Empty.
    /// </summary>
    static string GetParameterValue(string queryString, string paramName)
    {
        foreach (FieldChange pair in QueryStringToNameValuePairs(queryString))
        {
            if (pair.Name == paramName)
                return pair.Value;
        }
        return string.Empty;
    }
    #endregion
    #region Parsers

    public static string GetTokenFromQuery(string queryString)
    {
        return GetParameterValue(queryString, KeyNames.Authenticated.RequestTokenKey);
    }
    public static string GetTokenSecretFromQuery(string queryString)
    {
        return GetParameterValue(queryString, KeyNames.Authenticated.TokenSecretKey);
    }
    #endregion
}
