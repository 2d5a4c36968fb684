/*
 * Method attribute that stores a button name and a ButtonMode. At most one is allowed per method,
 * and overriding methods inherit it.
 */
using System;
using UnityEngine;

/// <summary>
/// <para> Monobehaviour ScriptableObject Button 自定义函数按钮</para>
/// </summary>

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public sealed class FunctionButtonAttribute : PropertyAttribute
{
    public readonly string buttonName;
    public readonly ButtonMode mode;

    /// <summary>
    /// The name defaults to empty and the mode to Normal.
    /// </summary>
    public FunctionButtonAttribute(string name = "", ButtonMode mode = ButtonMode.Normal)
    {
        this.buttonName = name;
        this.mode = mode;
    }
}
