/*
 * Defines a fixed set of named easing curves, each mapping t from 0 to 1 to an eased fraction, and
 * Eval simply calls the wrapped function. All fixes their order, AllNames mirrors that order for a
 * config choice, and FindByName turns a stored name back into its curve.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MuzikaGromche;

/// <summary>
/// An easing curve over 0..1, named so that the config can choose it.
/// </summary>
public class Easing
{
    public string Name { get; }

    private readonly Func<float, float> function;

    private Easing(string name, Func<float, float> function)
    {
        Name = name;
        this.function = function;
    }

    /// <summary>
    /// The eased value of t, where t runs from 0 to 1.
    /// </summary>
    public float Eval(float t) => function(t);

    public static readonly Easing Linear = new("Linear", t => t);
    public static readonly Easing InCubic = new("InCubic", t => t * t * t);
    public static readonly Easing OutCubic = new("OutCubic", t => 1 - Mathf.Pow(1 - t, 3));
    public static readonly Easing InOutCubic = new("InOutCubic", t => t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2);
    /// <summary>
    /// The t == 0 case is needed because 2^(10*0-10) is about 0.001, not 0, so without it the curve
    /// would not start exactly at 0.
    /// </summary>
    public static readonly Easing InExpo = new("InExpo", t => t == 0 ? 0 : Mathf.Pow(2, 10 * t - 10));
    public static readonly Easing OutExpo = new("OutExpo", t => t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t));
    public static readonly Easing InOutExpo = new("InOutExpo", t =>
        t == 0 ? 0
        : t == 1 ? 1
        : t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2
        : (2 - Mathf.Pow(2, -20 * t + 10)) / 2);

    public static readonly Easing[] All = [Linear, InCubic, OutCubic, InOutCubic, InExpo, OutExpo, InOutExpo];

    public static readonly string[] AllNames = All.Select(easing => easing.Name).ToArray();

    /// <summary>
    /// An unknown name makes First throw InvalidOperationException rather than return null.
    /// </summary>
    public static Easing FindByName(string name) => All.First(easing => easing.Name == name);

    public override string ToString() => Name;
}
