using System;

/// <summary>
/// Marks a static method that native code calls through a function pointer (ServerClientTest2.CFunc).
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type t)
    {
    }
}
