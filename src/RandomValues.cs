/*
 * Serializable minimum and maximum of any type T; nothing here checks that min is not greater than
 * max.
 */
using System;

[Serializable]
public class RandomValues<T>
{
    public T minValue;
    public T maxValue;
}
