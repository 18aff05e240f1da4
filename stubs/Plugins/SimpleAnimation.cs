// Stand-in for the SimpleAnimation plug-in: it records the state asked for and plays nothing.
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

public class SimpleAnimation : MonoBehaviour
{
    internal string state;

    public void Play(string stateName) => state = stateName;
}
