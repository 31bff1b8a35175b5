using System.Runtime.CompilerServices;

// The tests reach the internal tasks (driver install and upload) and set settings in place.
[assembly: InternalsVisibleTo("ZALRELIN.Device.Tests")]
