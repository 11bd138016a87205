using UnityEngine;


namespace Our.UI
{
    /// <summary>
    /// After release, snaps to the run of children whose centre lies nearest the viewport centre.
    /// During a drag, it limits movement to the range between the first and last runs that fit.
    /// </summary>
    public class ScrollRectCenteringContent : ScrollRectBase
    {
        private const string TAG = "ScrollRectCenteringContent: ";

        protected override void OnDragFinished()
        {
            base.OnDragFinished();
            _TargetContentAnchoredPosition = CalculateIdealAnchoredPosition(Content.anchoredPosition);
        }

        protected override Vector2 CalculateIdealAnchoredPosition(Vector2 newContentAnchoredPosition)
        {
            // Both callers of OnDragFinished set IsDragging to false first, so a release always
            // takes the snapping branch.
            if(IsDragging)
            {
                Bounds viewportBounds = ViewTransform.CalculateBounds(_Corners);

                // unclamped ideal position means, all children fit inside the viewport.
                // >>> calculate bounds of children which do not fully fit the viewport: bounds underlying first is overlapping border

                IntRange childRange;
                Bounds unClampedUnderlyingBounds;
                // This finds the longest run that fits, counting forward from the first child. The
                // next call finds the longest run counting backward from the last child. The index
                // ranges are not used, only the bounds.
                FindFittingChildRange(0, 1, viewportBounds, out childRange, out unClampedUnderlyingBounds);

                Bounds unClampedOverlappingBounds;
                FindFittingChildRange(Content.childCount - 1, -1, viewportBounds, out childRange, out unClampedOverlappingBounds);

                // maxOffset centres the leading run and minOffset centres the trailing run. Each
                // axis of the move is clamped between them.
                Vector2 maxOffset = (Vector2)(viewportBounds.center - unClampedUnderlyingBounds.center);
                Vector2 minOffset = (Vector2)(viewportBounds.center - unClampedOverlappingBounds.center);
                Vector2 currentContentToNewContent = (Vector2)newContentAnchoredPosition - Content.anchoredPosition;
                for(int componentIndex = 0; componentIndex < 2; ++componentIndex)
                {
                    // clamp the move so that dragging content will stay inside the range where all children are still within bounds
                    currentContentToNewContent[componentIndex] = Mathf.Clamp(currentContentToNewContent[componentIndex], minOffset[componentIndex], maxOffset[componentIndex]);
                }
                // The clamp is applied to the move relative to the current position, not relative
                // to an ideal position.
                newContentAnchoredPosition = Content.anchoredPosition + currentContentToNewContent;
            }
            else
            {
                Vector2 offsetToIdealPosition;
                IntRange childRange;
                FindIdealRange(newContentAnchoredPosition, out offsetToIdealPosition, out childRange);
                newContentAnchoredPosition += offsetToIdealPosition;
            }
            return newContentAnchoredPosition;
        }

        /// <summary>
        /// Tries each child as the start of a run and keeps the run needing the smallest offset. It
        /// stops once a run reaches the last child, because any later start could only give a
        /// shorter run ending at the same child.
        /// </summary>
        protected void FindIdealRange(Vector2 newContentAnchoredPosition, out Vector2 offsetToIdealPosition, out IntRange childRange)
        {
            // goal: find fitting child range, which minimizes offset for a given new anchored position!
            // >>> do this by iterating over all children: starting at the first child until the last child (all children are sorted based on position) is used as basis for bounds.
            // >>> fitting children for this basis will be added until second to last child has been found.

            Bounds viewportBounds = ViewTransform.CalculateBounds(_Corners);
            Vector2 delta = newContentAnchoredPosition - Content.anchoredPosition;
            float bestSqrOffsetLength = float.MaxValue;
            Vector2 bestOffset = Vector2.zero;
            // With no children the loop never runs, so the offset is zero and the range is (-1,
            // -1).
            IntRange bestChildRange = new IntRange(-1, -1);
            bool lastChildReached = false;
            for(int childIndex = 0; !lastChildReached && childIndex < Content.childCount; ++childIndex)
            {
                IntRange currentChildRange;
                Bounds clampedUnderlyingBounds;
                FindFittingChildRange(childIndex, 1, viewportBounds, out currentChildRange, out clampedUnderlyingBounds);
                lastChildReached = currentChildRange._MaxValue >= Content.childCount - 1;
                Vector2 offset = (Vector2)(viewportBounds.center - clampedUnderlyingBounds.center + (Vector3)delta);
                // Comparing squared lengths avoids a square root without changing which run is
                // smallest.
                float currentSqrOffsetLength = offset.sqrMagnitude;
                if(currentSqrOffsetLength < bestSqrOffsetLength)
                {
                    bestSqrOffsetLength = currentSqrOffsetLength;
                    bestOffset = offset;
                    bestChildRange = currentChildRange;
                }
            }
            offsetToIdealPosition = bestOffset;
            childRange = bestChildRange;
        }

        /// <summary>
        /// Grows a union of child bounds from startChildIndex in the direction of searchStep (+1 or
        /// -1) for as long as it fits. Needs at least one child. The returned range is inclusive
        /// and ordered low to high.
        /// </summary>
        protected void FindFittingChildRange(int startChildIndex, int searchStep, Bounds restrictionBounds, out IntRange fittingChildIndexRange, out Bounds fittingChildRangeBounds)
        {
            // choose which range of children fits into specified restriction! start at first element to check whether it still fits or not! also try succeeding children to check for additional children fitting in.
            IntRange availableChildIndexRange = new IntRange(0, Content.childCount - 1);
            fittingChildRangeBounds = new Bounds();
            int childIndexToCheck = startChildIndex;
            bool fittingChildIndexFound = false;
            do
            {
                RectTransform childTransform = Content.GetChild(childIndexToCheck).GetRectTransform();
                Bounds childBounds = childTransform.CalculateBoundsRelativeToParent(ViewTransform, _Corners);
                if(childIndexToCheck == startChildIndex)
                {
                    fittingChildRangeBounds = childBounds;
                    // The start child is always included, even if it alone exceeds the
                    // restriction. In that case the range is just that child.
                    fittingChildIndexFound = this.IsGreated(childBounds, restrictionBounds);
                }
                else
                {
                    Bounds encapsulatingBounds = fittingChildRangeBounds;
                    encapsulatingBounds.Encapsulate(childBounds);
                    fittingChildIndexFound = this.IsGreated(encapsulatingBounds, restrictionBounds);
                    if(!fittingChildIndexFound)
                    {
                        fittingChildRangeBounds = encapsulatingBounds;
                    }
                    else
                    {
                        // we have just added a child which does not fit anymore: go back!
                        childIndexToCheck -= searchStep;
                    }
                }
                if(!fittingChildIndexFound)
                {
                    int incrementedIndex = childIndexToCheck + searchStep;
                    // The inequality stops the loop when searchStep is 0.
                    if(availableChildIndexRange.IsIn(incrementedIndex) && incrementedIndex != childIndexToCheck)
                    {
                        // proceed in searching through children until no child fits anymore
                        childIndexToCheck = incrementedIndex;
                    }
                    else
                    {
                        // no more children available to check!
                        fittingChildIndexFound = true;
                    }
                }
            }
            while(!fittingChildIndexFound);

            fittingChildIndexRange = new IntRange(
                Mathf.Min(startChildIndex, childIndexToCheck),
                Mathf.Max(startChildIndex, childIndexToCheck)
            );
        }

        private bool IsGreated(Bounds lhs, Bounds rhs)
        {
            // Counts as larger if either axis exceeds the other, so an exactly equal size still
            // fits.
            return lhs.size.x > rhs.size.x || lhs.size.y > rhs.size.y;
        }
    }
}
