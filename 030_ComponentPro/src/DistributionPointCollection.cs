/*
 * Keeps DistributionPoint items, adding a new empty point for each child c_KAC is asked for so
 * that this point receives the child's content; Add and Remove reject null.
 */
using System;

internal class DistributionPointCollection : c_QF, c_GB
{
	public DistributionPointCollection()
		: base(c_FB.M)
	{
	}

	c_GB c_GB.c_KAC(c_FB tag, bool constructed, int tagNumber)
	{
		c_GB point = new DistributionPoint();
		base.c_UEC(point);
		return point;
	}

	public void Add(DistributionPoint distributionPoint)
	{
		if (distributionPoint == null)
		{
			throw new ArgumentNullException("distributionPoint");
		}
		base.c_UEC(distributionPoint);
	}

	public void Remove(DistributionPoint distributionPoint)
	{
		if (distributionPoint == null)
		{
			throw new ArgumentNullException("distributionPoint");
		}
		base.c_BKC(distributionPoint);
	}

	public void Clear()
	{
		c_DKC();
	}

	/// <summary>
	/// The cast throws if the item at index is not a DistributionPoint.
	/// </summary>
	public new DistributionPoint this[int index] => (DistributionPoint)base[index];

	void c_GB.c_SBB()
	{
	}

	public void CopyToArray(DistributionPoint[] array, int index)
	{
		CopyTo(array, index);
	}
}
