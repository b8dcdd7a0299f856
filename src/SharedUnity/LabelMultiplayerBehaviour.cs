/*
 * A MonoBehaviour implementing ILabelMultiplayer in which every interface member throws
 * NotImplementedException, so any call to Add, Change, Moved or Remove fails at run time; its
 * Start and Update do nothing.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public class LabelMultiplayerBehaviour : MonoBehaviour, ILabelMultiplayer
    {
        private void Start() { }
        private void Update() { }
        #region implemented abstract members of ILabelMultiplayer

        public void Add(Guid itemID)
        {
            throw new NotImplementedException();
        }

        public void Change(Guid guid, string text, Color32 colour)
        {
            throw new NotImplementedException();
        }

        public void Moved()
        {
            throw new NotImplementedException();
        }

        public void Remove(Guid guid)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
