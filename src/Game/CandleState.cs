/*
 * Holds two public strings, a name and a tag, with no behavior.
 */
using CommonCode;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
  public class CandleState
  {
    public string _name;
    public string _tag;
  }

}
