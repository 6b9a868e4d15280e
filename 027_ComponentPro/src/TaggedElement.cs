/*
 * Wraps another element under a fixed tag. Reading calls are forwarded to the inner element, with
 * c_P8C substituting the type given to the constructor, and writing hands the tag and inner
 * element to c_JXD together.
 */
using System;

internal class TaggedElement : c_ZK
{
    private c_ZK inner;
    private readonly int tag;
    private readonly c_YK innerType;

    internal c_ZK Inner
    {
        get
        {
            return this.inner;
        }
    }

    public int Tag
    {
        get
        {
            return this.tag;
        }
    }

    public TaggedElement(c_ZK inner, int tag, c_YK type)
    {
        if (inner == null)
        {
            throw new ArgumentNullException("inner");
        }
        this.inner = inner;
        this.tag = tag;
        this.innerType = type;
    }

    public void c_P8C(c_YK type, bool constructed, int tag)
    {
        // The incoming type goes to c_CM.c_JOD with c_YK.D, but the inner element is started with
        // innerType.
        c_CM.c_JOD(c_YK.D, type, constructed);
        this.inner.c_P8C(this.innerType, constructed, tag);
    }

    public c_ZK c_ALD(c_YK type, bool constructed, int tag)
    {
        return this.inner.c_ALD(type, constructed, tag);
    }

    public void c_BLD(byte[] buffer, int offset, int count)
    {
        this.inner.c_BLD(buffer, offset, count);
    }

    public void c_ZBB()
    {
        this.inner.c_ZBB();
    }

    void c_ZK.c_EOC(c_FM writer)
    {
        writer.c_JXD(this.tag, this.inner);
    }
}
