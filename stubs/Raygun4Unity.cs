// Stand-in for the Raygun crash reporting client (Mindscape.Raygun4Unity): there is no server to
// send to, so a report is printed with its tags and user.
using System;
using System.Collections;
using System.Collections.Generic;
using Mindscape.Raygun4Unity.Messages;

namespace Mindscape.Raygun4Unity
{
    public class RaygunClient
    {
        public string ApplicationVersion { get; set; }
        public RaygunIdentifierMessage UserInfo { get; set; }

        public RaygunClient(string apiKey) { }

        public void Send(string message, string stackTrace, IList<string> tags, IDictionary userCustomData)
        {
            Console.WriteLine($"Raygun report [{string.Join(", ", tags)}] {message} (user {UserInfo?.Identifier}, anonymous {UserInfo?.IsAnonymous}, version {ApplicationVersion})");
        }
    }
}

namespace Mindscape.Raygun4Unity.Messages
{
    public class RaygunIdentifierMessage
    {
        public string Identifier { get; }
        public bool IsAnonymous { get; set; }

        public RaygunIdentifierMessage(string identifier) => Identifier = identifier;
    }
}
