/*
 * Keeps a list of clip regions and narrows each new region against the stored ones that overlap
 * it. Clip finds the overlapping stored regions, intersects the incoming region with them in list
 * order, adds the result and then removes the regions it was narrowed by. Over repeated calls the
 * list tends toward regions that do not overlap one another. The two resolution methods query that
 * list with a probe region and read the width of the single region that matches it.
 */
using System;
using System.Collections;
using System.Drawing.Imaging;
using System.Collections.Generic;

using ComponentPro.Pdf.Common;
using ComponentPro.Pdf.Interior;
using ComponentPro.Pdf.Styles;
using ComponentPro.Pdf.Graphics.Imaging;
using ComponentPro.Pdf.Metadata;
using ComponentPro.Pdf.FontsData.TrueTypeData;

namespace ComponentPro.Pdf {
    internal class Clipper {
        /// <summary>
        /// Stored ClipRegion objects in insertion order; every read casts an element back to
        /// ClipRegion.
        /// </summary>
        private ArrayList regions;

        public Clipper() {
            regions = new ArrayList();
        }

        
        public void Clip(ClipRegion region) {
            if (region == null) {
                throw new ArgumentNullException("region");
            }

            // Snapshot of the overlapping regions, taken before the list changes, so the removal
            // below acts on exactly the regions the new one was narrowed by.
            ClipRegion[] clipRegions = GetClipRegions(region);
            ClipRegion modifiedRegion = ModifyPreviousRegions(clipRegions, region);
            // The narrowed region is added before the old ones are removed; ArrayList.Remove drops
            // the first element equal to each snapshot entry.
            regions.Add(modifiedRegion);
            RemoveClipRegions(clipRegions);
        }

        
        public float GetApproximateHorizontalResolution(float resolution) {
            float value = resolution;
            // Probe region built from the requested resolution and 1; any stored region it
            // intersects is treated as a match.
            ClipRegion region = new ClipRegion(resolution, 1);
            ClipRegion[] applicableRegions = GetClipRegions(region);
            // GetClipRegions returns an empty array rather than null when nothing matches, so with
            // no match the input resolution comes back unchanged; more than one match throws.
            if (applicableRegions != null && applicableRegions.Length == 1) {
                ClipRegion clipRegion = applicableRegions[0];
                value = clipRegion.width;
            }
            else if (applicableRegions != null && applicableRegions.Length > 1) {
                throw new InvalidOperationException("Invalid regions set");
            }

            return value;
        }

       
        public float GetApproximateVerticalResolution(float resolution) {
            float value = resolution;
            // Same probe and selection as the horizontal query, including reading the matched
            // region's width.
            ClipRegion region = new ClipRegion(resolution, 1);
            ClipRegion[] applicableRegions = GetClipRegions(region);
            if (applicableRegions != null && applicableRegions.Length == 1) {
                ClipRegion clipRegion = applicableRegions[0];
                value = clipRegion.width;
            }
            else if (applicableRegions != null && applicableRegions.Length > 1) {
                throw new InvalidOperationException("Invalid regions set");
            }
            else if (applicableRegions == null) {
                value = 0;
            }
            return value;
        }

        
        public void ResetClipping() {
            regions.Clear();
        }

       
        private ClipRegion[] GetClipRegions(ClipRegion region) {
            if (region == null) {
                throw new ArgumentNullException("region");
            }

            ArrayList applicableRegions = new ArrayList();
            for (int i = 0, n = regions.Count; i < n; i++) {
                ClipRegion clipRegion = (ClipRegion) regions[i];
                // Overlap is tested with the probe as the receiver, and matches keep the list's
                // order.
                if (region.IntersectsWith(clipRegion)) {
                    // Add clip region to the set of relevant ones.
                    applicableRegions.Add(clipRegion);
                }
            }
            // Copies the matches into a typed array, which is empty when no stored region
            // overlaps.
            return (ClipRegion[])applicableRegions.ToArray(typeof(ClipRegion));
        }

      
        private void RemoveClipRegion(ClipRegion region) {
            if (region == null) {
                throw new ArgumentNullException("region");
            }

            // ArrayList.Remove removes only the first equal element and does nothing when none is
            // present.
            regions.Remove(region);
        }

        
        private void RemoveClipRegions(ClipRegion[] regionsToRemove) {
            if (regionsToRemove == null) {
                throw new ArgumentNullException("regions");
            }

            // Each entry is removed once, so duplicate references in the list leave later copies
            // in place.
            for (int i = 0, n = regionsToRemove.Length; i < n; i++) {
                ClipRegion applicableRegion = regionsToRemove[i];

                // Remove applicable clip region
                regions.Remove(applicableRegion);
            }
        }

        
        private ClipRegion ModifyPreviousRegions(ClipRegion[] clipRegions, ClipRegion newRegion) {
            if (clipRegions == null) {
                throw new ArgumentNullException("regions");
            }

            if (newRegion == null) {
                throw new ArgumentNullException("region");
            }

            for (int i = 0, n = clipRegions.Length; i < n; i++) {
                ClipRegion applicableRegion = clipRegions[i];

                // The overlap test is repeated against the already narrowed region, so a stored
                // region that overlapped the original but not the narrowed one is skipped. Clip
                // still removes it afterwards.
                if (newRegion.IntersectsWith(applicableRegion)) {
                    newRegion = ClipRegion.Intersect(newRegion, applicableRegion);
                }
            }

            return newRegion;
        }
    }
}
