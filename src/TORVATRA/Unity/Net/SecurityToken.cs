/*
 * Pairs a security token string with the local time it was obtained, so callers can test its
 * 30-minute validity.
 */
namespace TORVATRA.Unity.Net
{
    using System;

    public struct SecurityToken
    {
        public static readonly double ValidDurationMinutes = 30;

        public string Token;
        public DateTime DateTime;

        public SecurityToken(string token, DateTime dateTime)
        {
            Token = token;
            DateTime = dateTime;
        }
    }
}
