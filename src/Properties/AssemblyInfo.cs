using System.Runtime.CompilerServices;

// The tests call the internal bulk-insert, table-cache and context classes as the library's own callers do.
[assembly: InternalsVisibleTo("BRISATIX.ECAD.DAL.Tests")]
