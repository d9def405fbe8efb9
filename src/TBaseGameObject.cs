/*
 * Empty serializable base class that TBase, TCell and TFactoryFeature derive from.
 */
using System;
using UnityEngine;

[Serializable]
public class TBaseGameObject
{
}
