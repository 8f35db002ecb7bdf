using System.Runtime.CompilerServices;

// The tests build the program's container (McServiceProvider) as the start does.
[assembly: InternalsVisibleTo("Garvelin.MissionControl.Tests")]
