// Stand-in for the product's configuration (Common.Configuration): the servers of the
// current profile, as it was given them.
using System.Collections.Generic;

namespace Common.Configuration
{
    public interface IServerProfileSettingsProvider
    {
        IEnumerable<string> GetCurrentProfileOrStandaloneServerFqdns();
    }

    public sealed class ServerProfileSettingsProvider : IServerProfileSettingsProvider
    {
        private readonly string[] _serverFqdns;

        public ServerProfileSettingsProvider(params string[] serverFqdns)
        {
            _serverFqdns = serverFqdns;
        }

        public IEnumerable<string> GetCurrentProfileOrStandaloneServerFqdns()
        {
            return _serverFqdns;
        }
    }
}
