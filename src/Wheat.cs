using UnityEngine;

/// <summary>
/// Wheat catches fire once and blends to burnt, as foliage does.
/// </summary>
public class Wheat : Burn
{
}
