using System.Runtime.CompilerServices;

// the tests reach the library's internal classes (QuavaLor.common.Ini)
[assembly: InternalsVisibleTo("QuavaLor.Tests")]
