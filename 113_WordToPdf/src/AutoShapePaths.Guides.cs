// Written from its callers (the preset shape outlines of AutoShapePaths): a shape's guides, evaluated from its
// guide formulas (BuildGuideFormulas) and adjustments (GetAdjustmentDefaults, or the shape's own GuideValues)
// through EvaluateFormulas and GetOperands; the built-in guides of the shape's box; the DrawingML guide operators;
// a point of a fixed grid scaled into the box.
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Word;

internal partial class AutoShapePaths
{
    /// <summary>The shape type's guides by name (empty when it has no formulas), relative to the box's corner.</summary>
    internal Dictionary<string, float> GetGuides(AutoShapeType shapeType)
    {
        Dictionary<string, float> guides = EvaluateFormulas(shapeType, BuildGuideFormulas(shapeType), false);
        return guides ?? new Dictionary<string, float>();
    }

    /// <summary>A built-in guide of the box (w, h, l, t, r, b, hc, vc, ls, ss, the divisions wdN, hdN, ssdN) or a
    /// built-in angle (cd2, cd4, cd8, 3cd4, 3cd8, 5cd8, 7cd8, in 60000ths of a degree); 0 for another name.</summary>
    internal float GetGuideConstant(string name)
    {
        float w = bounds.Width;
        float h = bounds.Height;
        float ss = Math.Min(w, h);
        switch (name)
        {
            case "w": case "r": return w;
            case "h": case "b": return h;
            case "l": case "t": return 0f;
            case "hc": return w / 2f;
            case "vc": return h / 2f;
            case "ls": return Math.Max(w, h);
            case "ss": return ss;
            case "cd2": return 10800000f;
            case "cd4": return 5400000f;
            case "cd8": return 2700000f;
            case "3cd4": return 16200000f;
            case "3cd8": return 8100000f;
            case "5cd8": return 13500000f;
            case "7cd8": return 18900000f;
        }
        float divisor;
        if (name.StartsWith("ssd") && float.TryParse(name.Substring(3), out divisor))
            return ss / divisor;
        if (name.StartsWith("wd") && float.TryParse(name.Substring(2), out divisor))
            return w / divisor;
        if (name.StartsWith("hd") && float.TryParse(name.Substring(2), out divisor))
            return h / divisor;
        return 0f;
    }

    /// <summary>One guide formula's value: the operator with its operands (a missing operand counts as 0).
    /// at2 gives radians; cos, sin and tan take their angle in degrees, as the formulas use them.</summary>
    private float EvaluateFormula(string op, float[] args)
    {
        float a = args.Length > 0 ? args[0] : 0f;
        float b = args.Length > 1 ? args[1] : 0f;
        float c = args.Length > 2 ? args[2] : 0f;
        switch (op)
        {
            case "*/": return c == 0f ? 0f : a * b / c;
            case "+-": return a + b - c;
            case "+/": return c == 0f ? 0f : (a + b) / c;
            case "?:": return a > 0f ? b : c;
            case "abs": return Math.Abs(a);
            case "at2": return (float)Math.Atan2(b, a);
            case "cat2": return (float)(a * Math.Cos(Math.Atan2(c, b)));
            case "sat2": return (float)(a * Math.Sin(Math.Atan2(c, b)));
            case "cos": return (float)(a * Math.Cos(b * Math.PI / 180.0));
            case "sin": return (float)(a * Math.Sin(b * Math.PI / 180.0));
            case "tan": return (float)(a * Math.Tan(b * Math.PI / 180.0));
            case "max": return Math.Max(a, b);
            case "min": return Math.Min(a, b);
            case "mod": return (float)Math.Sqrt(a * a + b * b + c * c);
            case "pin": return b < a ? a : b > c ? c : b;
            case "sqrt": return (float)Math.Sqrt(a);
            case "val": return a;
        }
        throw new NotSupportedException("Guide operator " + op);
    }

    /// <summary>The point (x, y) of a size-by-size grid laid over the box.</summary>
    internal PointF GetScaledPoint(float x, float y, float size)
    {
        return new PointF(bounds.X + x * bounds.Width / size, bounds.Y + y * bounds.Height / size);
    }
}
