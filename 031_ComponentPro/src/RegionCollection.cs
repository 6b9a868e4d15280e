/*
 * Keeps a list of c_QAR regions in which each added region absorbs every stored region that its
 * c_YUR test accepts, so the stored regions are combined as they arrive. Height queries probe the
 * list with a c_QAR built from the given value and 1f, and read c_JQO from the regions the probe
 * matches.
 */
using System;
using System.Collections;

internal class RegionCollection
{
	private ArrayList regionList;

	public RegionCollection()
	{
		regionList = new ArrayList();
	}

	public void Add(c_QAR region)
	{
		if (region == null) {
			throw new ArgumentNullException("region");
		}
		// The matches are gathered before the merged region is stored, so the newly added region
		// is never one of the regions removed afterwards.
		c_QAR[] regions = FindIntersectingRegions(region);
		c_QAR mergedRegion = Merge(regions, region);
		regionList.Add(mergedRegion);
		Remove(regions);
	}

	/// <summary>
	/// One match gives its c_JQO; two or more give the smaller c_JQO of the first two only; no
	/// match returns val unchanged, e.g. val 50 gives 50.
	/// </summary>
	public float GetAvailableHeight(float val)
	{
		float availableCanvasHeight = val;
		c_QAR test = new c_QAR(val, 1f);
		c_QAR[] destinationRegions = FindIntersectingRegions(test);

		if (destinationRegions != null && destinationRegions.Length == 1) {
			c_QAR r = destinationRegions[0];
			availableCanvasHeight = r.c_JQO;
		} else if (destinationRegions != null && destinationRegions.Length > 1) {
			c_QAR r1 = destinationRegions[0];
			c_QAR r2 = destinationRegions[1];
			if (r1.c_JQO < r2.c_JQO) {
				availableCanvasHeight = r1.c_JQO;
			} else {
				availableCanvasHeight = r2.c_JQO;
			}
		}
		return availableCanvasHeight;
	}

	/// <summary>
	/// Same as GetAvailableHeight except that no match returns 0 instead of val.
	/// </summary>
	public float GetAvailableHeightOrZero(float val)
	{
		float availableCanvasHeight = val;
		c_QAR test = new c_QAR(val, 1f);
		c_QAR[] destinationRegions = FindIntersectingRegions(test);

		if (destinationRegions != null && destinationRegions.Length == 1) {
			c_QAR r = destinationRegions[0];
			availableCanvasHeight = r.c_JQO;
		} else if (destinationRegions != null && destinationRegions.Length > 1) {
			c_QAR r1 = destinationRegions[0];
			c_QAR r2 = destinationRegions[1];
			if (r1.c_JQO < r2.c_JQO) {
				availableCanvasHeight = r1.c_JQO;
			} else {
				availableCanvasHeight = r2.c_JQO;
			}
		} else if (destinationRegions.Length == 0) {
            availableCanvasHeight = 0f;
        }
		return availableCanvasHeight;
	}

	public void Clear()
	{
		regionList.Clear();
	}

	private c_QAR[] FindIntersectingRegions(c_QAR region)
	{
		if (region == null) {
			throw new ArgumentNullException("region");
		}
		// The result is never null, only possibly empty, so callers' null checks always pass.
		ArrayList destiationRegions = new ArrayList();
		for (int i = 0, count = regionList.Count; i < count; i++) {
			c_QAR r = (c_QAR)regionList[i];

			if (region.c_YUR(r)) {
				destiationRegions.Add(r);
			}
		}
		return (c_QAR[])destiationRegions.ToArray(typeof(c_QAR));
	}

	private void Remove(c_QAR region)
	{
		if (region == null) {
			throw new ArgumentNullException("region");
		}
		regionList.Remove(region);
	}

	private void Remove(c_QAR[] regions)
	{
		if (regions == null) {
			throw new ArgumentNullException("regions");
		}
		for (int i = 0, count = regions.Length; i < count; i++) {
			c_QAR region = regions[i];
			regionList.Remove(region);
		}
	}

	private c_QAR Merge(c_QAR[] regions, c_QAR region)
	{
		if (regions == null) {
			throw new ArgumentNullException("regions");
		}
		if (region == null) {
			throw new ArgumentNullException("region");
		}
		// Each test uses the region grown by earlier merges, so the result depends on the order of
		// regions.
		for (int i = 0, count = regions.Length; i < count; i++) {
			c_QAR other = regions[i];
			if (region.c_YUR(other)) {
				region = c_QAR.c_AVR(region, other);
			}
		}
		return region;
	}
}
