/// <summary>
/// A way to directly jump to functions. Used sometimes by events on buttons, or to register code when it's not
/// accessible.
/// </summary>
public delegate void SimpleCallback();
