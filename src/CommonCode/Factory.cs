/*
 * Builds an instance of a Game-namespace type from its short name through its parameterless
 * constructor; an unknown name fails.
 */
using System;

namespace CommonCode
{
    public static class Factory
    {
        /// <summary>
        /// "NormalLevel" -> new Game.NormalLevel().
        /// </summary>
        public static object create(string typeName)
        {
            return Activator.CreateInstance(Type.GetType("Game." + typeName));
        }
    }
}
