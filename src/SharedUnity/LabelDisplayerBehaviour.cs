/*
 * Keeps one label GameObject per Guid under LabelsParent, recycles them through a pool, and
 * throttles the repositioning and reordering it asks for. Labels are copies of LabelTemplate: Show
 * takes an existing entry, a pooled object or a new instance, while Hide and HideAll return
 * objects to the pool instead of destroying them. The two callbacks given to Init are its way back
 * to the caller: RepositionEnqueue runs the repositioning one at most once per frame plus once at
 * end of frame, and runs the reordering one after calls have stopped for 200 ms. Init must run
 * before RepositionEnqueue, or the callbacks are null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
    public class LabelDisplayerBehaviour : EnabledCoroutineMonoBehaviour, ILabelDisplayer
    {
        private const string MainLabelName = "Label Text";
        /// <summary>
        /// Quiet period in milliseconds; every RepositionEnqueue call pushes the reorder deadline
        /// this far ahead.
        /// </summary>
        private const float ReorderWaitTimems = 200;
        public GameObject LabelTemplate;
        public GameObject LabelsParent;
        private DateTime reorderingTime;
        private System.Action startReordering;
        /// <summary>
        /// Set while a WaitForReorderCo is pending, so only one waiter runs at a time.
        /// </summary>
        private bool waitingForReordering;
        /// <summary>
        /// True once a reposition ran in the current frame; ClearRepositionedCo resets it at end of
        /// frame.
        /// </summary>
        private bool repositioned;
        private System.Action startRepositioningWithoutOrdering;
        /// <summary>
        /// True while a RepositionCo is scheduled, so a burst of calls in one frame adds at most
        /// one deferred reposition.
        /// </summary>
        private bool willReposition;

        /// <summary>
        /// Shown labels keyed by the caller's id; Show, Hide and HideAll move objects between this
        /// map and labelPool.
        /// </summary>
        private Dictionary<Guid, GameObject> labelsDisplayed = new Dictionary<Guid, GameObject>();
        private Queue<GameObject> labelPool = new Queue<GameObject>();

        // Remove the test label - allow monobehaviour to build the scene first.

        private void Start()
        {
            // The template sits in the scene only to be copied; turning it off hides it, and
            // Instantiate then yields inactive copies until Show activates them.
            LabelTemplate.SetActive(false);
        }

        private void Update() { }

        public void Init(System.Action startRepositioningWithoutOrdering, System.Action startReordering)
        {
            this.startReordering = startReordering;
            this.startRepositioningWithoutOrdering = startRepositioningWithoutOrdering;
        }

        public void Change(Guid id, string escapedLabel, Color32 colour, int fontSize)
        {
            GameObject labelObject;
            // Only updates a label already shown; unknown ids are ignored.
            if (labelsDisplayed.TryGetValue(id, out labelObject))
            {
                SetText(labelObject, escapedLabel, colour, fontSize);
            }
        }

        IEnumerator ClearRepositionedCo()
        {
            yield return new WaitForEndOfFrame();
            repositioned = false;
        }

        public void Hide(Guid id)
        {
            GameObject labelObject;
            if (labelsDisplayed.TryGetValue(id, out labelObject))
            {
                labelsDisplayed.Remove(id);
                // A destroyed Unity object compares equal to null; such an entry is dropped from
                // the map but kept out of the pool.
                if (labelObject != null)
                {
                    labelObject.SetActive(false);
                    labelPool.Enqueue(labelObject);
                }
            }
        }

        public void HideAll()
        {
            // Ids are gathered first and removed after the loop, because removing from a
            // Dictionary while enumerating its keys throws InvalidOperationException.
            List<Guid> guidsSeen = new List<Guid>();
            foreach (var id in labelsDisplayed.Keys)
            {
                var labelObject = labelsDisplayed[id];
                labelObject.SetActive(false);
                labelPool.Enqueue(labelObject);
                guidsSeen.Add(id);
            }

            foreach (var guid in guidsSeen)
            {
                labelsDisplayed.Remove(guid);
            }
        }

        public void MoveWithoutOrdering(Guid id, Vector2 uiPosition)
        {
            GameObject labelObject;
            if (labelsDisplayed.TryGetValue(id, out labelObject))
            {
                var rectTransform = labelObject.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = uiPosition;
            }
        }

        System.Collections.IEnumerator RepositionCo()
        {
            yield return new WaitForEndOfFrame();
            willReposition = false;
            startRepositioningWithoutOrdering();
        }

        /// <summary>
        /// Called for every move. Example: three calls in one frame run the repositioning callback
        /// on the first, schedule one more run at end of frame on the second, and add nothing on
        /// the third; each call also moves the reorder deadline to now plus 200 ms, so reordering
        /// fires only once moves stop for that long.
        /// </summary>
        public void RepositionEnqueue()
        {
            if (!repositioned)
            {
                repositioned = true;
                startRepositioningWithoutOrdering();
                StartCoroutineIfAndWhenEnabled(ClearRepositionedCo());
            }
            else if (!willReposition)
            {
                willReposition = true;
                StartCoroutineIfAndWhenEnabled(RepositionCo());
            }

            reorderingTime = DateTime.Now.AddMilliseconds(ReorderWaitTimems);
            if (!waitingForReordering)
            {
                waitingForReordering = true;
                StartCoroutineIfAndWhenEnabled(WaitForReorderCo());
            }
        }

        void OnDestroy()
        {
            // Pooled objects are no longer in labelsDisplayed, so both collections are walked to
            // destroy every instance.
            while (labelPool.Count > 0)
            {
                Destroy(labelPool.Dequeue());
            }

            foreach (var labelObject in labelsDisplayed.Values)
            {
                Destroy(labelObject);
            }

            labelsDisplayed.Clear();
        }

        /// <summary>
        /// Makes a label occupy the given sibling index. Shouldn't need to communicate with other GUI elements.
        /// Assumes the label id passed here should have been displayed with a call to Show.
        /// </summary>
        public void SetOrder(Guid id, int siblingIndex, string escapedLabelText, Color32 colour, int fontSize)
        {
            GameObject labelObject;
            if (labelsDisplayed.TryGetValue(id, out labelObject))
            {
                var rectTransform = labelObject.GetComponent<RectTransform>();
                // Later siblings are drawn over earlier ones, so a higher index puts this label on
                // top of lower ones.
                rectTransform.SetSiblingIndex(siblingIndex);
                SetText(labelObject, escapedLabelText, colour, fontSize);
            }
        }

        private void SetText(GameObject labelObject, string escapedLabelText, Color32 colour, int fontSize)
        {
            var labelBehaviour = labelObject.GetComponent<LabelBehaviour>();
            // Labels arrive percent-escaped; unescaping here hands LabelBehaviour the plain text.
            var decodedLabel = System.Uri.UnescapeDataString(escapedLabelText);
            labelBehaviour.SetText(decodedLabel, colour, fontSize);
        }

        /// <summary>
        /// Make a Label object visible (with the correct font, colour, text etc).
        /// </summary>
        public void Show(Guid id, Vector2 uiPosition, string escapedLabelText, Color32 colour, int fontSize)
        {
            GameObject labelObject;
            if (!labelsDisplayed.TryGetValue(id, out labelObject))
            {
                // Reuses a pooled object before creating one; new copies are parented without
                // keeping world position so their RectTransform lays out in LabelsParent's space.
                if (labelPool.Count > 0)
                {
                    labelObject = labelPool.Dequeue();
                }
                else
                {
                    labelObject = Instantiate(LabelTemplate) as GameObject;
                    labelObject.transform.SetParent(LabelsParent.transform, false);
                }

                labelsDisplayed.Add(id, labelObject);
            }
            labelObject.SetActive(true);
            SetText(labelObject, escapedLabelText, colour, fontSize);

            var labelRectTransform = labelObject.GetComponent<RectTransform>();
            labelRectTransform.anchoredPosition = uiPosition;

            // A newly shown or re-shown label goes on top until the next reorder assigns its
            // place.
            labelRectTransform.SetAsLastSibling();
        }

        private IEnumerator WaitForReorderCo()
        {
            // Polls once per frame; because the deadline keeps moving, this waits until 200 ms
            // pass with no RepositionEnqueue call.
            while (DateTime.Now < reorderingTime)
            {
                yield return null;
            }

            startReordering();
            waitingForReordering = false;
        }
    }
}
