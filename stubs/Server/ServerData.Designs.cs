// Stand-in server: the state of the saved-design list (every account starts with the designs of data/designs.json).
using System.Collections.Concurrent;

public partial class ServerData
{
    // "<account id>/<saveId>" of the designs each account removed.
    public readonly ConcurrentDictionary<string, bool> RemovedDesigns = new();
}
