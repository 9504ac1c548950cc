[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tattva2.Tests")]
