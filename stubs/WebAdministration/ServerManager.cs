/*
 * Stand-in for Microsoft.Web.Administration (IIS administration: ServerManager, Site, ObjectState),
 * which needs IIS on Windows and no package registry serves. It answers as a machine without IIS:
 * the server has no sites.
 */
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public enum ObjectState
    {
        Starting = 0, Started = 1, Stopping = 2, Stopped = 3, Unknown = 4
    }

    public class Site
    {
        public string Name { get; set; }
        public ObjectState State { get; private set; } = ObjectState.Stopped;

        public ObjectState Start()
        {
            return State = ObjectState.Started;
        }

        public ObjectState Stop()
        {
            return State = ObjectState.Stopped;
        }
    }

    public class ServerManager
    {
        public List<Site> Sites { get; } = new List<Site>();
    }
}
