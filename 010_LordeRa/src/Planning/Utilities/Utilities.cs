// Task.cs imports Planning.Utilities; nothing of it is used, so the namespace stands empty.
namespace Planning.Utilities { }
