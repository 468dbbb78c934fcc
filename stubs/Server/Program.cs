// Stand-in for the school's server (not the real one): starts it on the data file given by --data.
using RenriRen.Server;

var index = Array.IndexOf(args, "--data");
var dataPath = index >= 0 && index + 1 < args.Length
    ? args[index + 1]
    : Path.Combine(AppContext.BaseDirectory, "school.json");

SchoolServer.Create(dataPath, args).Run();
