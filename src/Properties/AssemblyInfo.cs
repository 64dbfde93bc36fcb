using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("mToolbox.Tests")]
