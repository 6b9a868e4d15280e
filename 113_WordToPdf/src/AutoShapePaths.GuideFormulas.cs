/*
 * Builds the named guide formulas that describe the geometry of one preset auto shape type. They
 * are written as DrawingML-style strings: an operator token followed by operands. Operands are
 * numbers, adjust values such as adj or adj1, built-in sizes such as w, h, ss, wd2, hc and vc, or
 * guides added earlier for the same shape. BuildGuideFormulas switches on the type, adds that
 * shape's formulas to a fresh dictionary keyed by guide name, and returns it. It evaluates nothing
 * and keeps no state between calls, and a type with no case yields an empty dictionary.
 */
using System;
using System.Collections.Generic;
using ComponentPro.Word;

internal partial class AutoShapePaths
{
    /// <summary>
    /// Each call builds its own dictionary from string literals only, so the result depends on
    /// nothing but b. Guide names such as il, ir, it and ib recur across shapes with different
    /// formulas, and they only make sense together with the other entries of the same case. The
    /// method never parses the strings, so a wrong operand name or operand count is not caught
    /// here.
    /// </summary>
    private Dictionary<string, string> BuildGuideFormulas(AutoShapeType b)
    {
        // Dictionary.Add throws ArgumentException on a repeated key, so a guide name may appear
        // only once in a case; the same name in a different case is harmless because only one case
        // runs per call.
        Dictionary<string, string> c = new Dictionary<string, string>();
        // There is no default branch, so any type without a case, including an undefined enum
        // value, adds nothing and the empty dictionary is returned.
        switch (b)
        {
            // Anchor-point guides: one adjust value a is clamped against a maximum that grows with
            // the aspect ratio, then drives the paired insets x1 and x2 and their mirrors x6 and
            // x5 from the right edge.
            case AutoShapeType.Psc_AnchorPoint:
                c.Add("maxAdj", "*/ 100000 w ss");
                // An adj above maxAdj is cut to maxAdj and a negative adj to 0, so with maxAdj
                // 200000 an adj of 250000 becomes 200000.
                c.Add("a", "pin 0 adj maxAdj");
                // x2 is twice x1. With ss=100 and a=50000: x1 = 100*50000/200000 = 25 and x2 = 50.
                // On a frame with r=200 this gives x6 = 175, x5 = 150, x3 = x5/2 = 75 and x4 =
                // 125.
                c.Add("x1", "*/ ss a 200000");
                c.Add("x2", "*/ ss a 100000");
                c.Add("x6", "+- r 0 x1");
                c.Add("x5", "+- r 0 x2");
                c.Add("x3", "*/ x5 1 2");
                c.Add("x4", "+- r 0 x3");
                // il1 scales half the width by how far a has moved toward maxAdj; at a = maxAdj it
                // equals wd2.
                c.Add("il1", "*/ wd2 a maxAdj");
                c.Add("q1", "*/ 5 a maxAdj");
                // q1 runs from 0 to 5 as a goes from 0 to maxAdj, so q2 = (1 + q1)/12 runs from
                // 1/12 to 1/2. In the example a/maxAdj = 0.25, so q1 = 1.25 and q2 = 0.1875. That
                // gives il = 0.1875*200 = 37.5 and it = 0.1875*100 = 18.75, which ir and ib mirror
                // from r and b.
                c.Add("q2", "+/ 1 q1 12");
                c.Add("il", "*/ q2 w 1");
                c.Add("it", "*/ q2 h 1");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 it");
                // q3 = h*hc/x2 is clamped into [0, h] to give y1, and y2 mirrors y1 from the
                // bottom.
                c.Add("q3", "*/ h hc x2");
                c.Add("y1", "pin 0 q3 h");
                c.Add("y2", "+- b 0 y1");
                break;
            // Down-arrow-callout guides: the adjust value sets the head size, limited by maxAdj =
            // 50000*w/ss, which is 50000 for a square. With w=h=120 and adj=25000: x1 = 15, x2 =
            // 30, x3 = 90 and x4 = 105.
            case AutoShapeType.Psc_DownArrowCallout:
                c.Add("maxAdj", "*/ 50000 w ss");
                c.Add("a", "pin 0 adj maxAdj");
                c.Add("x1", "*/ ss a 200000");
                c.Add("x2", "*/ ss a 100000");
                c.Add("x3", "+- r 0 x2");
                c.Add("x4", "+- r 0 x1");
                // The text insets grow linearly with a/maxAdj and reach a third of the width or
                // height (wd3, hd3) at the maximum. In the example a/maxAdj = 0.5, so il = 40*0.5
                // = 20.
                c.Add("il", "*/ wd3 a maxAdj");
                c.Add("it", "*/ hd3 a maxAdj");
                c.Add("ir", "+- r 0 il");
                break;
            // Only the right and bottom insets are set, each three quarters of the width or
            // height: for w=400 and h=200 they are 300 and 150. No adjust value is read, so the
            // result depends on size alone.
            case AutoShapeType.Psc_IrregularSeal1:
                c.Add("ir", "*/ w 3 4");
                c.Add("ib", "*/ h 3 4");
                break;
            // Bevel guides: a is capped at 50000, so x1 = ss*a/100000 is at most half the shorter
            // side, and with r = w, x1 never passes x2. With w=200, h=100 and adj=12500: x1 =
            // 12.5, x2 = 187.5 and y2 = 87.5.
            case AutoShapeType.Psc_Bevel:
                c.Add("a", "pin 0 adj 50000");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "+- r 0 x1");
                c.Add("y2", "+- b 0 x1");
                // The text inset il is a fixed fraction of the bevel width x1, and ir and ib
                // mirror it, so the inset box follows the adjust value.
                c.Add("il", "*/ x1 29289 100000");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 il");
                break;
            // Uses the same clamp and corner distances as the bevel case, but the text inset il is
            // simply half of x1; for x1 = 12.5 it is 6.25.
            case AutoShapeType.oval:
                c.Add("a", "pin 0 adj 50000");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "+- r 0 x1");
                c.Add("y2", "+- b 0 x1");
                c.Add("il", "*/ x1 1 2");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 il");
                break;
            // Here a may reach 100000 and is scaled by w rather than ss. x2 = w*a/100000 can span
            // the whole width, x1 is half of x2, and x3 shifts x1 by half the width.
            case AutoShapeType.round2SameRectangle:
                c.Add("a", "pin 0 adj 100000");
                c.Add("x1", "*/ w a 200000");
                c.Add("x2", "*/ w a 100000");
                c.Add("x3", "+- x1 wd2 0");
                break;
            // Fixed text-box fractions with no adjust value: for w=h=120, it = 70, ir = 70 and ib
            // = 110.
            case AutoShapeType.Psc_ActionButtonForward:
                c.Add("it", "*/ h 7 12");
                c.Add("ir", "*/ w 7 12");
                c.Add("ib", "*/ h 11 12");
                break;
            // 'cos x y' and 'sin x y' give x times the cosine or sine of the angle y, and the
            // angle here is the bare literal 45. il to ib form a box centred on hc and vc, and it
            // is symmetric because each pair adds and subtracts the same idx or idy.
            case AutoShapeType.Psc_FlowChartDecision:
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // Ellipse-ribbon guides: the clamp uses maxAdj = 50000*w/ss. A chain of q guides then
            // turns a into the text-inset fraction q8/24 of the width and height.
            case AutoShapeType.ellipseRibbon:
                c.Add("maxAdj", "*/ 50000 w ss");
                c.Add("a", "pin 0 adj maxAdj");
                // shd2 scales hd2 by vf/100000, so vf = 100000 leaves it unchanged. dy1 is shd2
                // times the sine of 60 and places y1 and y2 symmetrically about vc.
                c.Add("shd2", "*/ hd2 vf 100000");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "+- r 0 x1");
                c.Add("dy1", "sin shd2 60");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc dy1 0");
                // q2 = a - maxAdj/2 selects a branch. For a square (maxAdj 50000) and a=12500, q2
                // < 0, so q3=2, q4=2 and q5=0; then q6 = 12500/-25000 = -0.5, q7 = (-0.5*2)/(-1) =
                // 1 and q8 = 3. For a=37500, q2 > 0, so q3=4, q4=3 and q5=-25000; then q6 = -0.5,
                // q7 = 1.5 and q8 = 5.5.
                c.Add("q1", "*/ maxAdj -1 2");
                c.Add("q2", "+- a q1 0");
                c.Add("q3", "?: q2 4 2");
                c.Add("q4", "?: q2 3 2");
                c.Add("q5", "?: q2 q1 0");
                c.Add("q6", "+/ a q5 q1");
                c.Add("q7", "*/ q6 q4 -1");
                c.Add("q8", "+- q3 q7 0");
                // The insets are w*q8/24 and h*q8/24, so the first example above gives w/8 and
                // h/8; ir and ib mirror them from the right and bottom.
                c.Add("il", "*/ w q8 24");
                c.Add("it", "*/ h q8 24");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 it");
                break;
            // Parallelogram guides: x1 = ss*a/100000 with a capped at 50000, and d = w - h decides
            // which direction gets the insets.
            case AutoShapeType.par:
                c.Add("a", "pin 0 adj 50000");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "+- r 0 x1");
                c.Add("y2", "+- b 0 x1");
                c.Add("d", "+- w 0 h");
                // When w > h (d > 0), the horizontal insets are the edges l and r and the vertical
                // ones come from x1 and y2; otherwise the roles are reversed. With w=300 and
                // h=100, d = 200, so il = l, ir = r, it = x1 and ib = y2. With w=100 and h=300
                // they become x1, x2, t and b.
                c.Add("il", "?: d l x1");
                c.Add("ir", "?: d r x2");
                c.Add("it", "?: d x1 t");
                c.Add("ib", "?: d y2 b");
                break;
            // Irregular-seal guides: swd2, shd2 and svc scale the half sizes and the vertical
            // centre by hf and vf over 100000, so values of 100000 leave them equal to wd2, hd2
            // and vc.
            case AutoShapeType.irregularSeal2:
                c.Add("swd2", "*/ wd2 hf 100000");
                c.Add("shd2", "*/ hd2 vf 100000");
                c.Add("svc", "*/ vc  vf 100000");
                // The dx and dy guides are the scaled half sizes times the cosine or sine of fixed
                // angle literals. x1 to x4 place them symmetrically about hc: x1 and x4 use dx1,
                // x2 and x3 use dx2.
                c.Add("dx1", "cos swd2 18");
                c.Add("dx2", "cos swd2 306");
                c.Add("dy1", "sin shd2 18");
                c.Add("dy2", "sin shd2 306");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("y1", "+- svc 0 dy1");
                c.Add("y2", "+- svc 0 dy2");
                // it = y1*dx2/dx1 scales y1 by the ratio of the two horizontal offsets computed
                // above.
                c.Add("it", "*/ y1 dx2 dx1");
                break;
            // Frame guides: the limit maxAdj = 50000*h/ss depends on the height, y1 = ss*a/200000,
            // y2 doubles it and y3 mirrors it. With w=100, h=200 (maxAdj 100000) and adj=12500: y1
            // = 6.25, y2 = 12.5 and y3 = 193.75 when b = 200.
            case AutoShapeType.frame:
                c.Add("maxAdj", "*/ 50000 h ss");
                c.Add("a", "pin 0 adj maxAdj");
                c.Add("y1", "*/ ss a 200000");
                c.Add("y2", "+- y1 y1 0");
                c.Add("y3", "+- b 0 y1");
                break;
            // Trapezoid guides: y1 = ss*a/100000 serves both as a vertical inset (y4) and as a
            // horizontal one (x4), and the y2/y3 and x2/x3 pairs are halves and midpoints. With
            // w=200, h=100 and adj=25000: y1 = 25, y4 = 75, y2 = 37.5, y3 = 62.5, x4 = 175, x2 =
            // 87.5 and x3 = 112.5.
            case AutoShapeType.trapezoid:
                c.Add("a", "pin 0 adj 100000");
                c.Add("y1", "*/ ss a 100000");
                c.Add("y4", "+- b 0 y1");
                c.Add("y2", "*/ y4 1 2");
                c.Add("y3", "+/ y1 b 2");
                c.Add("x4", "+- r 0 y1");
                c.Add("x2", "*/ x4 1 2");
                c.Add("x3", "+/ y1 r 2");
                break;
            // Rounded-rectangle guides: pin 0..50000 caps the corner size x1 at half the shorter
            // side. With w=300, h=150 and adj=20000: x1 = 30, x2 = 270 and y2 = 120.
            case AutoShapeType.roundRect:
                c.Add("a", "pin 0 adj 50000");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "+- r 0 x1");
                c.Add("y2", "+- b 0 x1");
                break;
            // Snipped-corner guides: dy2 is the snip size and dy1 a fifth of it, used to nudge x2
            // and y1 inward from x1 and y2. With ss=100 and adj=20000: dy2 = 20 and dy1 = 4, so x1
            // = r - 20, x2 = r - 16, y2 = b - 20 and y1 = b - 16.
            case AutoShapeType.snip2SameRectangle:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dy2", "*/ ss a 100000");
                c.Add("dy1", "*/ dy2 1 5");
                c.Add("x1", "+- r 0 dy2");
                c.Add("x2", "+- x1 dy1 0");
                c.Add("y2", "+- b 0 dy2");
                c.Add("y1", "+- y2 dy1 0");
                break;
            // Explosion guides: a is clamped to [-4653, 4653], so it may be negative. The x and y
            // guides are fixed fractions of w and h over their literal denominators.
            case AutoShapeType.Psc_Explosion1:
                c.Add("a", "pin -4653 adj 4653");
                c.Add("x1", "*/ w 4969 21699");
                c.Add("x2", "*/ w 6215 21600");
                c.Add("x3", "*/ w 13135 21600");
                c.Add("x4", "*/ w 16640 21600");
                c.Add("y1", "*/ h 7570 21600");
                c.Add("y3", "*/ h 16515 21600");
                // dy2 and dy3 move points about y3 in proportion to a and h. With h=1000 and
                // a=4000, dy2 = 40 and dy3 = 80, so y2 = y3 - 40, y4 = y3 + 40 and y5 = y4 + 80; a
                // negative a reverses the direction.
                c.Add("dy2", "*/ h a 100000");
                c.Add("y2", "+- y3 0 dy2");
                c.Add("y4", "+- y3 dy2 0");
                c.Add("dy3", "*/ h a 50000");
                c.Add("y5", "+- y4 dy3 0");
                // The text box is centred on hc and vc with the same symmetric idx/idy
                // construction as the flowchart cases.
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                // wR and hR are small fixed fractions of the width and height.
                c.Add("wR", "*/ w 1125 21600");
                c.Add("hR", "*/ h 1125 21600");
                break;
            // Triangle guides: dr = ss*a/100000 with a up to 50000, and iwd2 and ihd2 shrink the
            // half sizes by dr. The text-box offsets idx and idy pass the literal 2700000 as their
            // angle operand.
            case AutoShapeType.triangle:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dr", "*/ ss a 100000");
                c.Add("iwd2", "+- wd2 0 dr");
                c.Add("ihd2", "+- hd2 0 dr");
                c.Add("idx", "cos wd2 2700000");
                c.Add("idy", "sin hd2 2700000");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // Flowchart-preparation guides: finds the radius of the inner ellipse (half axes iwd2
            // and ihd2) along the box diagonal. It then derives start and sweep angles from that
            // radius and half of dr.
            case AutoShapeType.Psc_FlowChartPreparation:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dr", "*/ ss a 100000");
                c.Add("iwd2", "+- wd2 0 dr");
                c.Add("ihd2", "+- hd2 0 dr");
                // 'at2 x y' is the angle of the point (x, y), the arctangent of y/x, so ang3 is
                // the angle of the diagonal through (w, h).
                c.Add("ang3", "at2 w h");
                // Multiplying by 180 and dividing by Math.PI applies the factor that turns radians
                // into degrees. Math.PI is written into the string as its decimal text.
                c.Add("ang", "*/ ang3 180 " + Math.PI);
                // ct = ihd2*cos(ang) and st = iwd2*sin(ang). 'mod x y z' is sqrt(x² + y² + z²), so
                // with z = 0, m is the length of (ct, st).
                c.Add("ct", "cos ihd2 ang");
                c.Add("st", "sin iwd2 ang");
                c.Add("m", "mod ct st 0");
                // n = iwd2*ihd2/m is the polar radius, at angle ang, of an ellipse with half axes
                // iwd2 and ihd2. For a circle (iwd2 = ihd2 = R), m = R and n reduces to R.
                c.Add("n", "*/ iwd2 ihd2 m");
                c.Add("drd2", "*/ dr 1 2");
                // dang is the angle whose tangent is drd2/n (half of dr over that radius),
                // converted to degrees on the next line. swAng = 2*dang - 180.
                c.Add("dang3", "at2 n drd2");
                c.Add("dang", "*/ dang3 180 " + Math.PI);
                c.Add("2dang", "*/ dang 2 1");
                c.Add("swAng", "+- -180 2dang 0");
                // t4 and t3 repeat the diagonal-angle computation. stAng1 backs off from it by
                // dang, and stAng2 subtracts cd2 from stAng1.
                c.Add("t4", "at2 w h");
                c.Add("t3", "*/ t4 180 " + Math.PI);
                c.Add("stAng1", "+- t3 0 dang");
                c.Add("stAng2", "+- stAng1 0 cd2");
                c.Add("ct1", "cos ihd2 stAng1");
                c.Add("st1", "sin iwd2 stAng1");
                c.Add("m1", "mod ct1 st1 0");
                c.Add("n1", "*/ iwd2 ihd2 m1");
                // n1 is the ellipse radius at stAng1, found the same way as n, and dx1 and dy1
                // project it onto the axes. x2 and y2 are the same point reflected through the
                // centre.
                c.Add("dx1", "cos n1 stAng1");
                c.Add("dy1", "sin n1 stAng1");
                c.Add("x1", "+- hc dx1 0");
                c.Add("y1", "+- vc dy1 0");
                c.Add("x2", "+- hc 0 dx1");
                c.Add("y2", "+- vc 0 dy1");
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // Swoosh-arrow guides: runs the arc construction on the outer ellipse (wd2, hd2) for
            // stAng and istAng, and again on an inner ellipse shrunk by dr. It then finds the box
            // the curve covers.
            case AutoShapeType.swooshArrow:
                c.Add("stAng", "pin 0 adj1 21599999");
                c.Add("istAng", "pin 0 adj2 21599999");
                c.Add("a3", "pin 0 adj3 50000");
                // Both angles are pinned to [0, 21599999]. A non-positive difference istAng -
                // stAng gets 21600000 added, so the sweep is always positive, and equal angles
                // give a sweep of 21600000 rather than 0.
                c.Add("sw11", "+- istAng 0 stAng");
                c.Add("sw12", "+- sw11 21600000 0");
                c.Add("swAng", "?: sw11 sw11 sw12");
                c.Add("iswAng", "+- 0 0 swAng");
                // wt1 = wd2*sin(stAng) and ht1 = hd2*cos(stAng) feed cat2 and sat2. 'cat2 x y z'
                // is x*cos(atan2(z, y)) and 'sat2 x y z' is x*sin(atan2(z, y)).
                c.Add("wt1", "sin wd2 stAng");
                c.Add("ht1", "cos hd2 stAng");
                c.Add("wt3", "sin wd2 istAng");
                c.Add("ht3", "cos hd2 istAng");
                // dx1 and dy1 are wd2 and hd2 times the cosine and sine of one angle, so (hc +
                // dx1, vc + dy1) lies on the ellipse with half axes wd2 and hd2. dx3 and dy3 do
                // the same for istAng.
                c.Add("dx1", "cat2 wd2 ht1 wt1");
                c.Add("dy1", "sat2 hd2 ht1 wt1");
                c.Add("dx3", "cat2 wd2 ht3 wt3");
                c.Add("dy3", "sat2 hd2 ht3 wt3");
                c.Add("x1", "+- hc dx1 0");
                c.Add("y1", "+- vc dy1 0");
                c.Add("x3", "+- hc dx3 0");
                c.Add("y3", "+- vc dy3 0");
                // a3 is capped at 50000, so dr is at most half the shorter side. The inner points
                // x2 to y4 repeat the construction with iwd2 and ihd2.
                c.Add("dr", "*/ ss a3 100000");
                c.Add("iwd2", "+- wd2 0 dr");
                c.Add("ihd2", "+- hd2 0 dr");
                c.Add("wt2", "sin iwd2 istAng");
                c.Add("ht2", "cos ihd2 istAng");
                c.Add("wt4", "sin iwd2 stAng");
                c.Add("ht4", "cos ihd2 stAng");
                c.Add("dx2", "cat2 iwd2 ht2 wt2");
                c.Add("dy2", "sat2 ihd2 ht2 wt2");
                c.Add("dx4", "cat2 iwd2 ht4 wt4");
                c.Add("dy4", "sat2 ihd2 ht4 wt4");
                c.Add("x2", "+- hc dx2 0");
                c.Add("y2", "+- vc dy2 0");
                c.Add("x4", "+- hc dx4 0");
                c.Add("y4", "+- vc dy4 0");
                // Each sw/da group tests whether the sweep from stAng runs past one of four marks:
                // 21600000, cd4, cd2 and 3cd4, with a larger wrapped form used when stAng is
                // already past the mark. When da > 0, that side of the box is the frame edge;
                // otherwise it is the extreme of the end points.
                c.Add("sw0", "+- 21600000 0 stAng");
                c.Add("da1", "+- swAng 0 sw0");
                c.Add("g1", "max x1 x2");
                c.Add("g2", "max x3 x4");
                c.Add("g3", "max g1 g2");
                // ir is r when the sweep passes the first mark, else g3, the largest of the four
                // end-point x values.
                c.Add("ir", "?: da1 r g3");
                c.Add("sw1", "+- cd4 0 stAng");
                c.Add("sw2", "+- 27000000 0 stAng");
                // sw3 keeps cd4 - stAng when it is positive and otherwise uses 27000000 - stAng,
                // so the distance to the mark is measured forward from stAng.
                c.Add("sw3", "?: sw1 sw1 sw2");
                c.Add("da2", "+- swAng 0 sw3");
                c.Add("g5", "max y1 y2");
                c.Add("g6", "max y3 y4");
                c.Add("g7", "max g5 g6");
                c.Add("ib", "?: da2 b g7");
                c.Add("sw4", "+- cd2 0 stAng");
                c.Add("sw5", "+- 32400000 0 stAng");
                c.Add("sw6", "?: sw4 sw4 sw5");
                c.Add("da3", "+- swAng 0 sw6");
                c.Add("g9", "min x1 x2");
                c.Add("g10", "min x3 x4");
                c.Add("g11", "min g9 g10");
                c.Add("il", "?: da3 l g11");
                c.Add("sw7", "+- 3cd4 0 stAng");
                c.Add("sw8", "+- 37800000 0 stAng");
                c.Add("sw9", "?: sw7 sw7 sw8");
                c.Add("da4", "+- swAng 0 sw9");
                c.Add("g13", "min y1 y2");
                c.Add("g14", "min y3 y4");
                c.Add("g15", "min g13 g14");
                c.Add("it", "?: da4 t g15");
                // x5/y5 and x6/y6 are midpoints between an outer and an inner end point. cang3 is
                // the mean of stAng - cd4 and istAng + cd4.
                c.Add("x5", "+/ x1 x4 2");
                c.Add("y5", "+/ y1 y4 2");
                c.Add("x6", "+/ x3 x2 2");
                c.Add("y6", "+/ y3 y2 2");
                c.Add("cang1", "+- stAng 0 cd4");
                c.Add("cang2", "+- istAng cd4 0");
                c.Add("cang3", "+/ cang1 cang2 2");
                break;
            // Punched-tape guides: x1 to x4 sit symmetrically about hc at offsets of 49/48 and
            // 10/48 of the width, y1 lies hd3 above t, and the text box uses fixed fractions.
            case AutoShapeType.Psc_FlowChartPunchedTape:
                c.Add("dx1", "*/ w 49 48");
                c.Add("dx2", "*/ w 10 48");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("y1", "+- t 0 hd3");
                c.Add("il", "*/ w 1 6");
                c.Add("ir", "*/ w 5 6");
                c.Add("ib", "*/ h 2 3");
                break;
            // Fixed-fraction guides: each value is w or h times a literal over 21600, so at w = h
            // = 21600 the guides equal the literals, and they scale linearly with the box.
            case AutoShapeType.Psc_IrregularSeal4:
                c.Add("x1", "*/ w 5022 21600");
                c.Add("x3", "*/ w 8472 21600");
                c.Add("x4", "*/ w 8757 21600");
                c.Add("x5", "*/ w 10012 21600");
                c.Add("x8", "*/ w 12860 21600");
                c.Add("x9", "*/ w 13917 21600");
                c.Add("x11", "*/ w 16577 21600");
                c.Add("y1", "*/ h 3890 21600");
                c.Add("y2", "*/ h 6080 21600");
                c.Add("y4", "*/ h 7437 21600");
                c.Add("y6", "*/ h 9705 21600");
                c.Add("y7", "*/ h 12007 21600");
                c.Add("y10", "*/ h 14277 21600");
                c.Add("y11", "*/ h 14915 21600");
                break;
            // Cloud-callout guides work in units of 100000 of the box. a is pinned to [12500,
            // 46875], g0 = 50000 - a, and the g chain builds fractions that the x and y guides
            // multiply by w or h.
            case AutoShapeType.cloudCallout:
                c.Add("a", "pin 12500 adj 46875");
                // With a = 12500, g0 = 37500. g1, g2 and g7 scale g0 by literal ratios over 32768,
                // and g3 to g9 add them to or subtract them from 50000.
                c.Add("g0", "+- 50000 0 a");
                c.Add("g1", "*/ g0 30274 32768");
                c.Add("g2", "*/ g0 12540 32768");
                c.Add("g3", "+- g1 50000 0");
                c.Add("g4", "+- g2 50000 0");
                c.Add("g5", "+- 50000 0 g1");
                c.Add("g6", "+- 50000 0 g2");
                c.Add("g7", "*/ g0 23170 32768");
                c.Add("g8", "+- 50000 g7 0");
                c.Add("g9", "+- 50000 0 g7");
                // g10 and g11 take three quarters of g5 and g6, g12 to g14 add literal offsets,
                // and g15 to g18 mirror them from 100000.
                c.Add("g10", "*/ g5 3 4");
                c.Add("g11", "*/ g6 3 4");
                c.Add("g12", "+- g10 3662 0");
                c.Add("g13", "+- g11 3662 0");
                c.Add("g14", "+- g11 12500 0");
                c.Add("g15", "+- 100000 0 g10");
                c.Add("g16", "+- 100000 0 g12");
                c.Add("g17", "+- 100000 0 g13");
                c.Add("g18", "+- 100000 0 g14");
                // ox1/oy1 and ox2/oy2 are fixed fractions of the box and do not depend on a.
                c.Add("ox1", "*/ w 18436 21600");
                c.Add("oy1", "*/ h 3163 21600");
                c.Add("ox2", "*/ w 3163 21600");
                c.Add("oy2", "*/ h 18436 21600");
                // Each x or y guide applies the matching g fraction to w or h. x19 uses a itself,
                // and wR and hR scale g0, so for w = 200 and g0 = 37500, wR = 75.
                c.Add("x8", "*/ w g8 100000");
                c.Add("x9", "*/ w g9 100000");
                c.Add("x10", "*/ w g10 100000");
                c.Add("x12", "*/ w g12 100000");
                c.Add("x13", "*/ w g13 100000");
                c.Add("x14", "*/ w g14 100000");
                c.Add("x15", "*/ w g15 100000");
                c.Add("x16", "*/ w g16 100000");
                c.Add("x17", "*/ w g17 100000");
                c.Add("x18", "*/ w g18 100000");
                c.Add("x19", "*/ w a 100000");
                c.Add("wR", "*/ w g0 100000");
                c.Add("hR", "*/ h g0 100000");
                c.Add("y8", "*/ h g8 100000");
                c.Add("y9", "*/ h g9 100000");
                c.Add("y10", "*/ h g10 100000");
                c.Add("y12", "*/ h g12 100000");
                c.Add("y13", "*/ h g13 100000");
                c.Add("y14", "*/ h g14 100000");
                c.Add("y15", "*/ h g15 100000");
                c.Add("y16", "*/ h g16 100000");
                c.Add("y17", "*/ h g17 100000");
                c.Add("y18", "*/ h g18 100000");
                break;
            // Explosion guides built from g0 = ss*a/100000, with a capped at 87500. This keeps g1
            // = ss - g0 at least an eighth of ss, so the divisions by g1 stay finite for a
            // positive ss.
            case AutoShapeType.Psc_Explosion2:
                c.Add("a", "pin 0 adj 87500");
                c.Add("g0", "*/ ss a 100000");
                c.Add("g0w", "*/ g0 w ss");
                c.Add("g1", "+- ss 0 g0");
                // With ss = 100 and a = 50000: g0 = 50, g1 = 50, g2 = 50*50/50 = 50, g3 = 200, g4
                // = 400, g5 = 350, g6 = 300, g7 = 175 and g8 = 125. The w-suffixed guides rescale
                // g0 and g6 from ss to w.
                c.Add("g2", "*/ g0 g0 g1");
                c.Add("g3", "*/ ss ss g1");
                c.Add("g4", "*/ g3 2 1");
                c.Add("g5", "+- g4 0 g2");
                c.Add("g6", "+- g5 0 g0");
                c.Add("g6w", "*/ g6 w ss");
                c.Add("g7", "*/ g5 1 2");
                c.Add("g8", "+- g7 0 g0");
                // dy1 rescales g8 from ss to hd2, and g10h and g11h place it symmetrically about
                // vc.
                c.Add("dy1", "*/ g8 hd2 ss");
                c.Add("g10h", "+- vc 0 dy1");
                c.Add("g11h", "+- vc dy1 0");
                c.Add("g12", "*/ g0 9598 32768");
                c.Add("g12w", "*/ g12 w ss");
                c.Add("g13", "+- ss 0 g12");
                c.Add("q1", "*/ ss ss 1");
                c.Add("q2", "*/ g13 g13 1");
                c.Add("q3", "+- q1 0 q2");
                // g12 is at most g0, which is below ss, so g13 = ss - g12 lies in (0, ss] and q3 =
                // ss² - g13² is never negative before the square root. dy4 rescales the root to
                // hd2.
                c.Add("q4", "sqrt q3");
                c.Add("dy4", "*/ q4 hd2 ss");
                c.Add("g15h", "+- vc 0 dy4");
                c.Add("g16h", "+- vc dy4 0");
                c.Add("g17w", "+- g6w 0 g0w");
                c.Add("g18w", "*/ g17w 1 2");
                // dx2 is the negated g0w + g18w - w, and dy2 is -hd2. stAng1 and enAngp1 are their
                // at2 angles scaled by 180/π.
                c.Add("dx2p", "+- g0w g18w w");
                c.Add("dx2", "*/ dx2p -1 1");
                c.Add("dy2", "*/ hd2 -1 1");
                c.Add("stAng", "at2 dx2 dy2");
                c.Add("stAng1", "*/ stAng 180 " + Math.PI);
                c.Add("enAngp", "at2 dx2 hd2");
                c.Add("enAngp1", "*/ enAngp 180 " + Math.PI);
                // enAng1 subtracts 360 from the end angle, and swAng1 = enAng1 - stAng1 is the
                // difference between the two converted angles.
                c.Add("enAng1", "+- enAngp1 0 360");
                c.Add("swAng1", "+- enAng1 0 stAng1");
                break;
            // Arc guides: start and end angles come straight from adj1 and adj2, pinned to [0,
            // 21599999]. The rest finds the end points and the box the arc covers.
            case AutoShapeType.arc:
                c.Add("stAng", "pin 0 adj1 21599999");
                c.Add("enAng", "pin 0 adj2 21599999");
                c.Add("sw11", "+- enAng 0 stAng");
                c.Add("sw12", "+- sw11 21600000 0");
                // The sweep is enAng - stAng when positive, else that value plus 21600000, so
                // equal angles give a sweep of 21600000, never 0.
                c.Add("swAng", "?: sw11 sw11 sw12");
                c.Add("wt1", "sin wd2 stAng");
                c.Add("ht1", "cos hd2 stAng");
                // Each end point uses the cat2/sat2 pair, so it lands on the ellipse with half
                // axes wd2 and hd2 centred at (hc, vc).
                c.Add("dx1", "cat2 wd2 ht1 wt1");
                c.Add("dy1", "sat2 hd2 ht1 wt1");
                c.Add("wt2", "sin wd2 enAng");
                c.Add("ht2", "cos hd2 enAng");
                c.Add("dx2", "cat2 wd2 ht2 wt2");
                c.Add("dy2", "sat2 hd2 ht2 wt2");
                c.Add("x1", "+- hc dx1 0");
                c.Add("y1", "+- vc dy1 0");
                c.Add("x2", "+- hc dx2 0");
                c.Add("y2", "+- vc dy2 0");
                // sw0 is the distance from stAng forward to 21600000, and da1 > 0 means the sweep
                // goes past it. For example, stAng = 18000000 and enAng = 3000000 give sw11 =
                // -15000000 and swAng = 6600000. Then sw0 = 3600000 and da1 = 3000000 > 0, so ir =
                // r.
                c.Add("sw0", "+- 21600000 0 stAng");
                c.Add("da1", "+- swAng 0 sw0");
                c.Add("g1", "max x1 x2");
                // With da1 ≤ 0 the arc stays short of the mark, and ir is the larger end-point x.
                c.Add("ir", "?: da1 r g1");
                c.Add("sw1", "+- cd4 0 stAng");
                c.Add("sw2", "+- 27000000 0 stAng");
                // For the mark cd4, sw1 = cd4 - stAng is kept when positive. If the start is
                // already past cd4, 27000000 - stAng is used instead, which measures forward
                // across the wrap.
                c.Add("sw3", "?: sw1 sw1 sw2");
                c.Add("da2", "+- swAng 0 sw3");
                c.Add("g5", "max y1 y2");
                c.Add("ib", "?: da2 b g5");
                c.Add("sw4", "+- cd2 0 stAng");
                c.Add("sw5", "+- 32400000 0 stAng");
                // The cd2 and 3cd4 marks repeat the test with 32400000 and 37800000 as the wrapped
                // forms. ib, il and it fall back to the end-point extremes when their da ≤ 0.
                c.Add("sw6", "?: sw4 sw4 sw5");
                c.Add("da3", "+- swAng 0 sw6");
                c.Add("g9", "min x1 x2");
                c.Add("il", "?: da3 l g9");
                c.Add("sw7", "+- 3cd4 0 stAng");
                c.Add("sw8", "+- 37800000 0 stAng");
                c.Add("sw9", "?: sw7 sw7 sw8");
                c.Add("da4", "+- swAng 0 sw9");
                c.Add("g13", "min y1 y2");
                c.Add("it", "?: da4 t g13");
                c.Add("cang1", "+- stAng 0 cd4");
                // cang3 averages stAng - cd4 and enAng + cd4.
                c.Add("cang2", "+- enAng cd4 0");
                c.Add("cang3", "+/ cang1 cang2 2");
                break;
            // The chevron guides here use the same formulas as the bevel case: x1 up to half the
            // shorter side, x2 and y2 mirrored, and the il text inset a fixed fraction of x1.
            case AutoShapeType.chevron:
                c.Add("a", "pin 0 adj 50000");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "+- r 0 x1");
                c.Add("y2", "+- b 0 x1");
                c.Add("il", "*/ x1 29289 100000");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 il");
                break;
            // Home-plate guides: a is capped at 25000, x2 is twice x1 (so at most half the shorter
            // side), and y2/y3 sit x1 above and below vc. With ss = 100 and adj = 20000: x1 = 20,
            // x2 = 40, x3 = r - 40 and x4 = r - 20.
            case AutoShapeType.homePlate:
                c.Add("a", "pin 0 adj 25000");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "*/ ss a 50000");
                c.Add("x3", "+- r 0 x2");
                c.Add("x4", "+- r 0 x1");
                c.Add("y2", "+- vc 0 x1");
                c.Add("y3", "+- vc x1 0");
                c.Add("y4", "+- b 0 x1");
                // it is a fixed fraction of x1 and il adds it to x1, so for positive x1 the left
                // text inset exceeds the top one.
                c.Add("it", "*/ x1 29289 100000");
                c.Add("il", "+- x1 it 0");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 it");
                break;
            // Same as the bevel case, except that il uses a larger fixed fraction of x1.
            case AutoShapeType.Psc_MetalRoundedRectangle:
                c.Add("a", "pin 0 adj 50000");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "+- r 0 x1");
                c.Add("y2", "+- b 0 x1");
                c.Add("il", "*/ x1 70711 100000");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 il");
                break;
            // Up-down arrow-callout guides: maxAdj = 50000*h/ss ties the limit to the height, y1 =
            // ss*a/100000, and y2 mirrors y1.
            case AutoShapeType.upDownArrowCallout:
                c.Add("maxAdj", "*/ 50000 h ss");
                c.Add("a", "pin 0 adj maxAdj");
                c.Add("y1", "*/ ss a 100000");
                c.Add("y2", "+- b 0 y1");
                // dx1 is w times the cosine of the literal angle operand and dy1 is y1 times its
                // sine. il, it and ib are built from these and the edges.
                c.Add("dx1", "cos w 2700000");
                c.Add("dy1", "sin y1 2700000");
                c.Add("il", "+- r 0 dx1");
                c.Add("it", "+- y1 0 dy1");
                // ib = b + dy1 - y1, the bottom edge moved by the difference between dy1 and y1.
                c.Add("ib", "+- b dy1 y1");
                break;
            // Same guides as the up-down arrow callout, except that the horizontal inset is
            // measured from the left as ir = l + dx1.
            case AutoShapeType.leftRightUpArrow:
                c.Add("maxAdj", "*/ 50000 h ss");
                c.Add("a", "pin 0 adj maxAdj");
                c.Add("y1", "*/ ss a 100000");
                c.Add("y2", "+- b 0 y1");
                c.Add("dx1", "cos w 2700000");
                c.Add("dy1", "sin y1 2700000");
                c.Add("ir", "+- l dx1 0");
                c.Add("it", "+- y1 0 dy1");
                c.Add("ib", "+- b dy1 y1");
                break;
            // Double-bracket guides clamp in order. a2 goes to [0, 100000], then q2 = min(100000 -
            // a2, a2) is halved, so q3 never exceeds 25000 and peaks at a2 = 50000. a1 is then
            // limited by q3 scaled by h/ss; with a2 = 30000, q1 = 70000, q2 = 30000 and q3 =
            // 15000.
            case AutoShapeType.Psc_DoubleBracket:
                c.Add("a2", "pin 0 adj2 100000");
                c.Add("q1", "+- 100000 0 a2");
                c.Add("q2", "min q1 a2");
                c.Add("q3", "*/ q2 1 2");
                // maxAdj1 must come after a2 because it reads it, and a1 must come after maxAdj1.
                // y3 places the band at a2 of the height, and y4 extends it by y1.
                c.Add("maxAdj1", "*/ q3 h ss");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("y1", "*/ ss a1 100000");
                c.Add("y3", "*/ h a2 100000");
                c.Add("y4", "+- y3 y1 0");
                c.Add("dx1", "cos wd2 2700000");
                c.Add("dy1", "sin y1 2700000");
                c.Add("il", "+- r 0 dx1");
                c.Add("it", "+- y1 0 dy1");
                c.Add("ib", "+- b dy1 y1");
                break;
            // Up-down arrow guides use the same a2-then-a1 clamp chain. y1 is the head size, y2 =
            // y3 - y1 and y4 = b - y1.
            case AutoShapeType.upDownArrow:
                c.Add("a2", "pin 0 adj2 100000");
                c.Add("q1", "+- 100000 0 a2");
                c.Add("q2", "min q1 a2");
                c.Add("q3", "*/ q2 1 2");
                c.Add("maxAdj1", "*/ q3 h ss");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("y1", "*/ ss a1 100000");
                c.Add("y3", "*/ h a2 100000");
                c.Add("y2", "+- y3 0 y1");
                c.Add("y4", "+- b 0 y1");
                c.Add("dx1", "cos wd2 2700000");
                c.Add("dy1", "sin y1 2700000");
                c.Add("ir", "+- l dx1 0");
                c.Add("it", "+- y1 0 dy1");
                c.Add("ib", "+- b dy1 y1");
                break;
            // Curved-left-arrow guides: a1 sets the band thickness as a share of h (dy1 ≤ hd2),
            // and a2 sets the head length up to the full width. With w = 200 and h = 100, adj2 =
            // 50000 gives dx1 = 50 and x1 = 150. adj1 = 50000 gives dy1 = 25, y1 = 25 and y2 = 75.
            case AutoShapeType.curvedLeftArrow:
                c.Add("maxAdj2", "*/ 100000 w ss");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("dx1", "*/ ss a2 100000");
                c.Add("x1", "+- r 0 dx1");
                c.Add("dy1", "*/ h a1 200000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc dy1 0");
                // dx2 scales dx1 by y1/hd2. In the example dx2 = 25*50/50 = 25, so x2 = 175.
                c.Add("dx2", "*/ y1 dx1 hd2");
                c.Add("x2", "+- x1 dx2 0");
                break;
            // Mirror of the curved left arrow: the head offset dx2 is measured from l, and x1
            // backs off from x2 by dx1 = y1*dx2/hd2.
            case AutoShapeType.curvedRightArrow:
                c.Add("maxAdj2", "*/ 100000 w ss");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("dx2", "*/ ss a2 100000");
                c.Add("x2", "+- l dx2 0");
                c.Add("dy1", "*/ h a1 200000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc dy1 0");
                c.Add("dx1", "*/ y1 dx2 hd2");
                c.Add("x1", "+- x2  0 dx1");
                break;
            // Transpose of the curved arrows: maxAdj2 uses h, a1 sets a band width around hc, and
            // dy1 = x1*dy2/wd2 scales the head height by x1/wd2.
            case AutoShapeType.curvedUpArrow:
                c.Add("maxAdj2", "*/ 100000 h ss");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("dy2", "*/ ss a2 100000");
                c.Add("y2", "+- t dy2 0");
                c.Add("dx1", "*/ w a1 200000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc dx1 0");
                c.Add("dy1", "*/ x1 dy2 wd2");
                c.Add("y1", "+- y2  0 dy1");
                break;
            // Same structure measured from the bottom: y1 = b - dy1, and y2 lies dy2 below y1,
            // with dy2 = x1*dy1/wd2.
            case AutoShapeType.Psc_FlowChartIoNoA:
                c.Add("maxAdj2", "*/ 100000 h ss");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("dy1", "*/ ss a2 100000");
                c.Add("y1", "+- b 0 dy1");
                c.Add("dx1", "*/ w a1 200000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc dx1 0");
                c.Add("dy2", "*/ x1 dy1 wd2");
                c.Add("y2", "+- y1 dy2 0");
                break;
            // Curved-down-arrow guides: maxAdj2 = 50000*w/ss keeps x2 at or below w/2, so with r =
            // w, x3 = r - x2 is never left of x2. x1 and x4 move outward from x2 and x3 by dx1 =
            // y1*x2/hd2.
            case AutoShapeType.curvedDownArrow:
                c.Add("maxAdj2", "*/ 50000 w ss");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("x2", "*/ ss a2 100000");
                c.Add("x3", "+- r 0 x2");
                c.Add("dy", "*/ h a1 200000");
                c.Add("y1", "+- vc 0 dy");
                c.Add("y2", "+- vc dy 0");
                c.Add("dx1", "*/ y1 x2 hd2");
                c.Add("x1", "+- x2 0 dx1");
                c.Add("x4", "+- x3 dx1 0");
                break;
            // Vertical counterpart of the curved down arrow: y2 is at most h/2 from the 50000*h/ss
            // limit and y3 mirrors it. dy1 = x1*y2/wd2 shifts y1 up and y4 down.
            case AutoShapeType.Psc_BlockArcDown:
                c.Add("maxAdj2", "*/ 50000 h ss");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("y2", "*/ ss a2 100000");
                c.Add("y3", "+- b 0 y2");
                c.Add("dx1", "*/ w a1 200000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc dx1 0");
                c.Add("dy1", "*/ x1 y2 wd2");
                c.Add("y1", "+- y2 0 dy1");
                c.Add("y4", "+- y3 dy1 0");
                break;
            // Three adjust values clamp in a chain: a2 ≤ 50000, a1 ≤ 2*a2, and a3 ≤ (100000 -
            // 2*a2)/2, with maxAdj3 derived from maxAdj1. With a2 = 20000: maxAdj1 = 40000 and
            // maxAdj3 = 30000.
            case AutoShapeType.Psc_Line_FlowChart_Decision:
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("q1", "+- 100000 0 maxAdj1");
                c.Add("maxAdj3", "*/ q1 1 2");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("x1", "*/ ss a3 100000");
                c.Add("dx2", "*/ ss a2 100000");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x5", "+- hc dx2 0");
                c.Add("dx3", "*/ ss a1 200000");
                c.Add("x3", "+- hc 0 dx3");
                c.Add("x4", "+- hc dx3 0");
                c.Add("x6", "+- r 0 x1");
                c.Add("y2", "+- vc 0 dx2");
                c.Add("y5", "+- vc dx2 0");
                c.Add("y3", "+- vc 0 dx3");
                c.Add("y4", "+- vc dx3 0");
                c.Add("y6", "+- b 0 x1");
                // il = dx3*x1/dx2 scales x1 by the ratio of the two half widths, and ir mirrors
                // it.
                c.Add("il", "*/ dx3 x1 dx2");
                c.Add("ir", "+- r 0 il");
                break;
            // Same clamp chain and horizontal guides as the previous case. The vertical guides are
            // measured up from b: dy2 = 2*dx2 sets y2, and y3/y5 sit dx3 either side of y4.
            case AutoShapeType.Psc_LineInvertedTriangle:
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("q1", "+- 100000 0 maxAdj1");
                c.Add("maxAdj3", "*/ q1 1 2");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("x1", "*/ ss a3 100000");
                c.Add("dx2", "*/ ss a2 100000");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x5", "+- hc dx2 0");
                c.Add("dx3", "*/ ss a1 200000");
                c.Add("x3", "+- hc 0 dx3");
                c.Add("x4", "+- hc dx3 0");
                c.Add("x6", "+- r 0 x1");
                c.Add("dy2", "*/ ss a2 50000");
                c.Add("y2", "+- b 0 dy2");
                c.Add("y4", "+- b 0 dx2");
                c.Add("y3", "+- y4 0 dx3");
                c.Add("y5", "+- y4 dx3 0");
                c.Add("il", "*/ dx3 x1 dx2");
                c.Add("ir", "+- r 0 il");
                break;
            // Rounded-rectangular-callout guides: th, aw2 and ah come from a1, a2 and a3. bs is
            // the smaller of the space left of ah and the space below dh2. It limits a4 through
            // maxAdj4 = 100000*bs/ss, so bd ≤ bs.
            case AutoShapeType.roundedRectangularCallout:
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("a3", "pin 0 adj3 50000");
                c.Add("th", "*/ ss a1 100000");
                c.Add("aw2", "*/ ss a2 100000");
                c.Add("th2", "*/ th 1 2");
                // dh2 = aw2 - th/2. With ss = 100, a1 = 20000 and a2 = 30000: th = 20 and aw2 =
                // 30, so dh2 = 30 - 10 = 20.
                c.Add("dh2", "+- aw2 0 th2");
                c.Add("ah", "*/ ss a3 100000");
                c.Add("bw", "+- r 0 ah");
                c.Add("bh", "+- b 0 dh2");
                c.Add("bs", "min bw bh");
                c.Add("maxAdj4", "*/ 100000 bs ss");
                c.Add("a4", "pin 0 adj4 maxAdj4");
                c.Add("bd", "*/ ss a4 100000");
                c.Add("bd3", "+- bd 0 th");
                // bd2 = max(bd - th, 0) never goes negative, so x3 = th + bd2 is at least th and
                // y6 is at least y3.
                c.Add("bd2", "max bd3 0");
                c.Add("x3", "+- th bd2 0");
                c.Add("x4", "+- r 0 ah");
                c.Add("y3", "+- dh2 th 0");
                c.Add("y4", "+- y3 dh2 0");
                c.Add("y5", "+- dh2 bd 0");
                c.Add("y6", "+- y3 bd2 0");
                break;
            // Wedge-round-rect-callout guides chain five adjust values, and each pin's bound is
            // built from the clamped values before it.
            case AutoShapeType.wedgeRoundRectCallout:
                c.Add("a2", "pin 0 adj2 25000");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                // q2 expresses a1 in units of h instead of ss, and maxAdj3 = (100000 - q2)*h/ss
                // leaves room for a3 in what is left of the height.
                c.Add("q2", "*/ a1 ss h");
                c.Add("q3", "+- 100000 0 q2");
                c.Add("maxAdj3", "*/ q3 h ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("q1", "+- a3 a1 0");
                // minAdj5 = (a3 + a1)*ss/h is the lower bound of a5. So y5 = h*a5/100000 is at
                // least ah + th, and y4 = y5 - ah is at least th whenever minAdj5 ≤ 100000.
                c.Add("minAdj5", "*/ q1 ss h");
                c.Add("a5", "pin minAdj5 adj5 100000");
                c.Add("th", "*/ ss a1 100000");
                c.Add("aw2", "*/ ss a2 100000");
                c.Add("th2", "*/ th 1 2");
                c.Add("dh2", "+- aw2 0 th2");
                c.Add("y5", "*/ h a5 100000");
                c.Add("ah", "*/ ss a3 100000");
                c.Add("y4", "+- y5 0 ah");
                c.Add("x9", "+- r 0 dh2");
                c.Add("bw", "*/ x9 1 2");
                c.Add("bs", "min bw y4");
                // maxAdj4 = bs*100000/ss bounds a4 so that the corner size bd fits within bs, the
                // smaller of half of x9 and y4. bd2 is the part of bd beyond th, floored at 0.
                c.Add("maxAdj4", "*/ bs 100000 ss");
                c.Add("a4", "pin 0 adj4 maxAdj4");
                c.Add("bd", "*/ ss a4 100000");
                c.Add("bd3", "+- bd 0 th");
                c.Add("bd2", "max bd3 0");
                c.Add("x3", "+- th bd2 0");
                c.Add("x8", "+- r 0 aw2");
                c.Add("x6", "+- x8 0 aw2");
                c.Add("x7", "+- x6 dh2 0");
                c.Add("x4", "+- x9 0 bd");
                c.Add("x5", "+- x7 0 bd2");
                c.Add("cx", "+/ th x7 2");
                break;
            // Wedge-ellipse-callout guides: a2 ≤ 50000, a1 ≤ 2*a2 and a3 ≤ 100000 - 2*a2, so the
            // three lengths share the shorter side.
            case AutoShapeType.wedgeEllipseCallout:
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("maxAdj3", "+- 100000 0 maxAdj1");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("x1", "*/ ss a3 100000");
                // dx2 = ss*a2/50000 is twice dx4, so x2/y2 sit twice as far from the right and
                // bottom as x4/y4. x3, x5 and y3, y5 lie dx3 either side of x4 and y4.
                c.Add("dx2", "*/ ss a2 50000");
                c.Add("x2", "+- r 0 dx2");
                c.Add("y2", "+- b 0 dx2");
                c.Add("dx4", "*/ ss a2 100000");
                c.Add("x4", "+- r 0 dx4");
                c.Add("y4", "+- b 0 dx4");
                c.Add("dx3", "*/ ss a1 200000");
                c.Add("x3", "+- x4 0 dx3");
                c.Add("x5", "+- x4 dx3 0");
                c.Add("y3", "+- y4 0 dx3");
                c.Add("y5", "+- y4 dx3 0");
                // il = dx3*x1/dx4 scales x1 by the ratio of the half widths. cx1 and cy1 are
                // midpoints between x1 and x5 or y5.
                c.Add("il", "*/ dx3 x1 dx4");
                c.Add("cx1", "+/ x1 x5 2");
                c.Add("cy1", "+/ x1 y5 2");
                break;
            // Wedge-rect-callout guides: three independent pins to [0, 50000] with no chaining.
            // With ss = 100 and a1 = a2 = 20000: dx1 = 40, dx3 = 20 and dx2 = 10, so x2 = x3 - 10
            // and x4 = x3 + 10.
            case AutoShapeType.wedgeRectCallout:
                c.Add("a1", "pin 0 adj1 50000");
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("a3", "pin 0 adj3 50000");
                c.Add("y1", "*/ ss a3 100000");
                c.Add("dx1", "*/ ss a2 50000");
                c.Add("x1", "+- r 0 dx1");
                c.Add("dx3", "*/ ss a2 100000");
                c.Add("x3", "+- r 0 dx3");
                c.Add("dx2", "*/ ss a1 200000");
                c.Add("x2", "+- x3 0 dx2");
                c.Add("x4", "+- x3 dx2 0");
                c.Add("dy2", "*/ ss a1 100000");
                c.Add("y2", "+- b 0 dy2");
                // x0 is half of x4. y3 and y15 are midpoints between the bottom and y2 or y1.
                c.Add("x0", "*/ x4 1 2");
                c.Add("y3", "+/ y2 b 2");
                c.Add("y15", "+/ y1 b 2");
                break;
            // Quad-arrow-callout guides: th and aw are the band and head widths, with a1 ≤ a2 ≤
            // 50000*h/ss. hR is the half height left after a quarter of th + aw, and idx limits
            // a3.
            case AutoShapeType.quadArrowCallout:
                c.Add("maxAdj2", "*/ 50000 h ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("a1", "pin 0 adj1 a2");
                c.Add("th", "*/ ss a1 100000");
                c.Add("aw", "*/ ss a2 100000");
                // q1 = (th + aw)/4, hR = hd2 - q1 and q7 = 2*hR.
                c.Add("q1", "+/ th aw 4");
                c.Add("hR", "+- hd2 0 q1");
                c.Add("q7", "*/ hR 2 1");
                c.Add("q8", "*/ q7 q7 1");
                c.Add("q9", "*/ th th 1");
                c.Add("q10", "+- q8 0 q9");
                // q11 = sqrt((2hR)² - th²) and idx = q11*w/(2hR). When q10 ≥ 0, q11 ≤ 2hR, so idx
                // ≤ w. Since maxAdj3 also keeps ah = ss*a3/100000 at or below idx, q4 = w² - ah²
                // below stays non-negative.
                c.Add("q11", "sqrt q10");
                c.Add("idx", "*/ q11 w q7");
                c.Add("maxAdj3", "*/ 100000 idx ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("ah", "*/ ss a3 100000");
                c.Add("y3", "+- hR th 0");
                c.Add("q2", "*/ w w 1");
                c.Add("q3", "*/ ah ah 1");
                c.Add("q4", "+- q2 0 q3");
                // dy = sqrt(w² - ah²)*hR/w is the height, at horizontal distance ah, on an ellipse
                // with half axes w and hR. y5 and y7 shift hR and y3 by it.
                c.Add("q5", "sqrt q4");
                c.Add("dy", "*/ q5 hR w");
                c.Add("y5", "+- hR dy 0");
                c.Add("y7", "+- y3 dy 0");
                // dh is half of aw - th, and y4 and y8 widen y5 and y7 by it.
                c.Add("q6", "+- aw 0 th");
                c.Add("dh", "*/ q6 1 2");
                c.Add("y4", "+- y5 0 dh");
                c.Add("y8", "+- y7 dh 0");
                c.Add("aw2", "*/ aw 1 2");
                c.Add("y6", "+- b 0 aw2");
                c.Add("x1", "+- r 0 ah");
                // swAng is the angle of (ah, dy) scaled to degrees, stAng = cd2 - swAng, and
                // mswAng is its negation.
                c.Add("swAng0", "at2 ah dy");
                c.Add("swAng", "*/ swAng0 180 " + Math.PI);
                c.Add("stAng", "+- cd2 0 swAng");
                c.Add("mswAng", "+- 0 0 swAng");
                c.Add("ix", "+- r 0 idx");
                c.Add("iy", "+/ hR y3 2");
                c.Add("q12", "*/ th 1 2");
                // dang2 is the angle of (idx, th/2) scaled to degrees. swAng2, swAng3 and stAng3
                // offset it by cd4 or cd2.
                c.Add("dang0", "at2 idx q12");
                c.Add("dang2", "*/ dang0 180 " + Math.PI);
                c.Add("swAng2", "+- dang2 0 cd4");
                c.Add("swAng3", "+- cd4 dang2 0");
                c.Add("stAng3", "+- cd2 0 dang2");
                break;
            // Same construction as the quad arrow callout, with the arrow measured from the left:
            // x1 = l + ah and ix = l + idx. The angle guides are offsets of swAng and dang2 rather
            // than of cd2.
            case AutoShapeType.leftRightUpArrowCallout:
                c.Add("maxAdj2", "*/ 50000 h ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("a1", "pin 0 adj1 a2");
                c.Add("th", "*/ ss a1 100000");
                c.Add("aw", "*/ ss a2 100000");
                c.Add("q1", "+/ th aw 4");
                c.Add("hR", "+- hd2 0 q1");
                c.Add("q7", "*/ hR 2 1");
                c.Add("q8", "*/ q7 q7 1");
                c.Add("q9", "*/ th th 1");
                c.Add("q10", "+- q8 0 q9");
                c.Add("q11", "sqrt q10");
                c.Add("idx", "*/ q11 w q7");
                c.Add("maxAdj3", "*/ 100000 idx ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("ah", "*/ ss a3 100000");
                c.Add("y3", "+- hR th 0");
                c.Add("q2", "*/ w w 1");
                c.Add("q3", "*/ ah ah 1");
                c.Add("q4", "+- q2 0 q3");
                c.Add("q5", "sqrt q4");
                c.Add("dy", "*/ q5 hR w");
                c.Add("y5", "+- hR dy 0");
                c.Add("y7", "+- y3 dy 0");
                c.Add("q6", "+- aw 0 th");
                c.Add("dh", "*/ q6 1 2");
                c.Add("y4", "+- y5 0 dh");
                c.Add("y8", "+- y7 dh 0");
                c.Add("aw2", "*/ aw 1 2");
                c.Add("y6", "+- b 0 aw2");
                c.Add("x1", "+- l ah 0");
                c.Add("swAng1", "at2 ah dy");
                c.Add("swAng", "*/ swAng1 180 " + Math.PI);
                c.Add("mswAng", "+- 0 0 swAng");
                c.Add("ix", "+- l idx 0");
                c.Add("iy", "+/ hR y3 2");
                c.Add("q12", "*/ th 1 2");
                c.Add("dang3", "at2 idx q12");
                c.Add("dang2", "*/ dang3 180 " + Math.PI);
                c.Add("swAng2", "+- dang2 0 swAng");
                c.Add("swAng3", "+- swAng dang2 0");
                // stAng3 is the negation of dang2.
                c.Add("stAng3", "+- 0 0 dang2");
                break;
            // Vertical version of the arrow-callout construction: wR comes from the half width and
            // the pins use w, so the roles of x and y swap.
            case AutoShapeType.upDownArrowCallout2:
                c.Add("maxAdj2", "*/ 50000 w ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("th", "*/ ss a1 100000");
                c.Add("aw", "*/ ss a2 100000");
                c.Add("q1", "+/ th aw 4");
                // q1 = (th + aw)/4, wR = wd2 - q1 and q7 = 2*wR. idy = sqrt((2wR)² - th²)*h/(2wR)
                // bounds a3.
                c.Add("wR", "+- wd2 0 q1");
                c.Add("q7", "*/ wR 2 1");
                c.Add("q8", "*/ q7 q7 1");
                c.Add("q9", "*/ th th 1");
                c.Add("q10", "+- q8 0 q9");
                c.Add("q11", "sqrt q10");
                c.Add("idy", "*/ q11 h q7");
                c.Add("maxAdj3", "*/ 100000 idy ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                // ah is computed from the clamped a3 on the line before, as in the horizontal
                // cases, so ah is bounded by maxAdj3.
                c.Add("ah", "*/ ss a3 100000");
                c.Add("x3", "+- wR th 0");
                c.Add("q2", "*/ h h 1");
                c.Add("q3", "*/ ah ah 1");
                c.Add("q4", "+- q2 0 q3");
                c.Add("q5", "sqrt q4");
                // dx = sqrt(h² - ah²)*wR/h is the horizontal counterpart of dy in the horizontal
                // cases. x5 and x7 add it to wR and x3.
                c.Add("dx", "*/ q5 wR h");
                c.Add("x5", "+- wR dx 0");
                c.Add("x7", "+- x3 dx 0");
                c.Add("q6", "+- aw 0 th");
                c.Add("dh", "*/ q6 1 2");
                c.Add("x4", "+- x5 0 dh");
                c.Add("x8", "+- x7 dh 0");
                c.Add("aw2", "*/ aw 1 2");
                c.Add("x6", "+- r 0 aw2");
                // The head is measured down from the top: y1 = t + ah and iy = t + idy.
                c.Add("y1", "+- t ah 0");
                c.Add("swAng0", "at2 ah dx");
                c.Add("swAng", "*/ swAng0 180 " + Math.PI);
                c.Add("mswAng", "+- 0 0 swAng");
                c.Add("iy", "+- t idy 0");
                c.Add("ix", "+/ wR x3 2");
                c.Add("q12", "*/ th 1 2");
                c.Add("dang0", "at2 idy q12");
                c.Add("dang2", "*/ dang0 180 " + Math.PI);
                c.Add("swAng2", "+- dang2 0 swAng");
                c.Add("mswAng2", "+- 0 0 swAng2");
                // stAng3 = cd4 - swAng and stAng2 = cd4 - dang2; mswAng2 negates swAng2.
                c.Add("stAng3", "+- cd4 0 swAng");
                c.Add("swAng3", "+- swAng dang2 0");
                c.Add("stAng2", "+- cd4 0 dang2");
                break;
            // Same as the previous case, but the head is measured up from the bottom: y1 = b - ah
            // and iy = b - idy, and the angle guides start from 3cd4.
            case AutoShapeType.upDownArrowCallout3:
                c.Add("maxAdj2", "*/ 50000 w ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("th", "*/ ss a1 100000");
                c.Add("aw", "*/ ss a2 100000");
                c.Add("q1", "+/ th aw 4");
                c.Add("wR", "+- wd2 0 q1");
                c.Add("q7", "*/ wR 2 1");
                c.Add("q8", "*/ q7 q7 1");
                c.Add("q9", "*/ th th 1");
                c.Add("q10", "+- q8 0 q9");
                c.Add("q11", "sqrt q10");
                c.Add("idy", "*/ q11 h q7");
                c.Add("maxAdj3", "*/ 100000 idy ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                // This also uses the clamped a3, so q4 = h² - ah² stays not negative when adj3 is
                // large.
                c.Add("ah", "*/ ss a3 100000");
                c.Add("x3", "+- wR th 0");
                c.Add("q2", "*/ h h 1");
                c.Add("q3", "*/ ah ah 1");
                c.Add("q4", "+- q2 0 q3");
                c.Add("q5", "sqrt q4");
                c.Add("dx", "*/ q5 wR h");
                c.Add("x5", "+- wR dx 0");
                c.Add("x7", "+- x3 dx 0");
                c.Add("q6", "+- aw 0 th");
                c.Add("dh", "*/ q6 1 2");
                c.Add("x4", "+- x5 0 dh");
                c.Add("x8", "+- x7 dh 0");
                c.Add("aw2", "*/ aw 1 2");
                c.Add("x6", "+- r 0 aw2");
                c.Add("y1", "+- b 0 ah");
                c.Add("swAng0", "at2 ah dx");
                c.Add("swAng", "*/ swAng0 180 " + Math.PI);
                c.Add("mswAng", "+- 0 0 swAng");
                c.Add("iy", "+- b 0 idy");
                c.Add("ix", "+/ wR x3 2");
                c.Add("q12", "*/ th 1 2");
                c.Add("dang0", "at2 idy q12");
                c.Add("dang2", "*/ dang0 180 " + Math.PI);
                // stAng = 3cd4 + swAng. stAng2, swAng2 and swAng3 offset dang2 by 3cd4 or cd4.
                c.Add("stAng", "+- 3cd4 swAng 0");
                c.Add("stAng2", "+- 3cd4 0 dang2");
                c.Add("swAng2", "+- dang2 0 cd4");
                c.Add("swAng3", "+- cd4 dang2 0");
                break;
            // Block-arc-up guides: a2 may reach 84375*w/ss, and x4 is a fixed 5/32 of ss.
            case AutoShapeType.Psc_BlockArcUp:
                c.Add("maxAdj2", "*/ 84375 w ss");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("x4", "*/ ss 5 32");
                c.Add("dx5", "*/ ss a2 100000");
                c.Add("x5", "+- r 0 dx5");
                c.Add("dy1", "*/ h a1 200000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc dy1 0");
                // dx6 scales the head offset dx5 by dy1/hd2, and x6 measures it from r.
                c.Add("dx6", "*/ dy1 dx5 hd2");
                c.Add("x6", "+- r 0 dx6");
                break;
            // Union-arrow guides: dx2 is the head length measured from r and dy1 is half the band
            // thickness. x1 = dy1*dx2/hd2 scales dx2 by dy1/hd2, and x3 mirrors x1 from r.
            case AutoShapeType.Psc_UnionArrowRight:
                c.Add("maxAdj2", "*/ 100000 w ss");
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("dx2", "*/ ss a2 100000");
                c.Add("x2", "+- r 0 dx2");
                c.Add("dy1", "*/ h a1 200000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc dy1 0");
                c.Add("x1", "*/ dy1 dx2 hd2");
                c.Add("x3", "+- r 0 x1");
                break;
            // Left-right arrow-callout guides: dx1 = ss*a/100000 with a up to 100000*w/ss, and x1
            // = r - dx1. ir is the midpoint of x1 and r, and x2 is half of x1.
            case AutoShapeType.leftRightArrowCallout:
                c.Add("maxAdj", "*/ 100000 w ss");
                c.Add("a", "pin 0 adj maxAdj");
                c.Add("dx1", "*/ ss a 100000");
                c.Add("x1", "+- r 0 dx1");
                c.Add("ir", "+/ x1 r 2");
                c.Add("x2", "*/ x1 1 2");
                break;
            // Down-arrow guides: x1 = ss*a/100000, x2 is its mirror, and x3 is half of x2.
            case AutoShapeType.downArrow:
                c.Add("maxAdj", "*/ 100000 w ss");
                c.Add("a", "pin 0 adj maxAdj");
                c.Add("x1", "*/ ss a 100000");
                c.Add("x2", "+- r 0 x1");
                c.Add("x3", "*/ x2 1 2");
                // dx = x2 - x1 is positive only while the two insets have not crossed; then il and
                // ir are x1 and x2, otherwise l and r. With w = h = 100 and a = 60000: x1 = 60, x2
                // = 40 and dx = -20, so il = l and ir = r.
                c.Add("dx", "+- x2 0 x1");
                c.Add("il", "?: dx x1 l");
                c.Add("ir", "?: dx x2 r");
                break;
            // Four-value clamp chain: a2 ≤ 50000*h/ss, a1 ≤ 2*a2, a3 ≤ 100000*w/ss and a4 ≤ 100000
            // - a3*ss/w. So the widths set by a3 and a4 together never exceed w.
            case AutoShapeType.Psc_LineUpDown:
                c.Add("maxAdj2", "*/ 50000 h ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("maxAdj3", "*/ 100000 w ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                // With w = 200, h = 100 (ss = 100) and a3 = 50000: q2 = 25000, so a4 ≤ 75000. Then
                // dx3 = 50 and x2 ≤ 150, which together fill at most the width of 200.
                c.Add("q2", "*/ a3 ss w");
                c.Add("maxAdj4", "+- 100000 0 q2");
                c.Add("a4", "pin 0 adj4 maxAdj4");
                c.Add("dy1", "*/ ss a2 100000");
                c.Add("dy2", "*/ ss a1 200000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc dy2 0");
                c.Add("y4", "+- vc dy1 0");
                c.Add("dx3", "*/ ss a3 100000");
                c.Add("x3", "+- r 0 dx3");
                // x2 is a share of w, not of ss, and x1 is half of x2.
                c.Add("x2", "*/ w a4 100000");
                c.Add("x1", "*/ x2 1 2");
                break;
            // Same clamp chain as the previous case with the horizontal guides mirrored: x1 is
            // measured from the left and x2 from the right, and x3 is the midpoint of x2 and r.
            case AutoShapeType.Psc_EqualBetweenNotEqual:
                c.Add("maxAdj2", "*/ 50000 h ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("maxAdj3", "*/ 100000 w ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("q2", "*/ a3 ss w");
                c.Add("maxAdj4", "+- 100000 0 q2");
                c.Add("a4", "pin 0 adj4 maxAdj4");
                c.Add("dy1", "*/ ss a2 100000");
                c.Add("dy2", "*/ ss a1 200000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc dy2 0");
                c.Add("y4", "+- vc dy1 0");
                c.Add("x1", "*/ ss a3 100000");
                c.Add("dx2", "*/ w a4 100000");
                c.Add("x2", "+- r 0 dx2");
                c.Add("x3", "+/ x2 r 2");
                break;
            // The chain transposed: a2 is limited against w and a3 against h, and a4 ≤ 100000 -
            // a3*ss/h keeps y1 + dy2 within the height.
            case AutoShapeType.Psc_LineCross:
                c.Add("maxAdj2", "*/ 50000 w ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("maxAdj3", "*/ 100000 h ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("q2", "*/ a3 ss h");
                c.Add("maxAdj4", "+- 100000 0 q2");
                c.Add("a4", "pin 0 adj4 maxAdj4");
                c.Add("dx1", "*/ ss a2 100000");
                c.Add("dx2", "*/ ss a1 200000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("y1", "*/ ss a3 100000");
                c.Add("dy2", "*/ h a4 100000");
                c.Add("y2", "+- b 0 dy2");
                c.Add("y3", "+/ y2 b 2");
                break;
            // Same transposed chain: y3 is dy3 up from b, y2 is a share of h from the top, and y1
            // is half of y2.
            case AutoShapeType.Psc_DoubleArrow:
                c.Add("maxAdj2", "*/ 50000 w ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("maxAdj3", "*/ 100000 h ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("q2", "*/ a3 ss h");
                c.Add("maxAdj4", "+- 100000 0 q2");
                c.Add("a4", "pin 0 adj4 maxAdj4");
                c.Add("dx1", "*/ ss a2 100000");
                c.Add("dx2", "*/ ss a1 200000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("dy3", "*/ ss a3 100000");
                c.Add("y3", "+- b 0 dy3");
                c.Add("y2", "*/ h a4 100000");
                c.Add("y1", "*/ y2 1 2");
                break;
            // Variant of the chain using half sizes: a3 ≤ 50000*w/ss and a4 ≤ 100000 - a3*ss/wd2.
            // This makes dx2 = w*a4/200000 at most wd2 - x1, so x2 does not pass x1 when hc = wd2.
            case AutoShapeType.leftRightArrowCallout2:
                c.Add("maxAdj2", "*/ 50000 h ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("maxAdj3", "*/ 50000 w ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("q2", "*/ a3 ss wd2");
                c.Add("maxAdj4", "+- 100000 0 q2");
                c.Add("a4", "pin 0 adj4 maxAdj4");
                c.Add("dy1", "*/ ss a2 100000");
                c.Add("dy2", "*/ ss a1 200000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc dy2 0");
                c.Add("y4", "+- vc dy1 0");
                c.Add("x1", "*/ ss a3 100000");
                c.Add("x4", "+- r 0 x1");
                c.Add("dx2", "*/ w a4 200000");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                break;
            // Vertical version of the previous chain: y1 and y4 are measured from both ends, and
            // dy2 = h*a4/200000 is at most hd2 - y1.
            case AutoShapeType.Psc_UpDownArrowCallout:
                c.Add("maxAdj2", "*/ 50000 w ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("maxAdj3", "*/ 50000 h ss");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("q2", "*/ a3 ss hd2");
                c.Add("maxAdj4", "+- 100000 0 q2");
                c.Add("a4", "pin 0 adj4 maxAdj4");
                c.Add("dx1", "*/ ss a2 100000");
                c.Add("dx2", "*/ ss a1 200000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("y1", "*/ ss a3 100000");
                c.Add("y4", "+- b 0 y1");
                c.Add("dy2", "*/ h a4 200000");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc dy2 0");
                break;
            // Clamp chain with a floor: a2 ≤ 50000, a1 ≤ 2*a2 and a3 ≤ 50000 - a2, and a4 is
            // pinned between a1 and 100000 - 2*a3.
            case AutoShapeType.catLeft:
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("maxAdj1", "*/ a2 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("maxAdj3", "+- 50000 0 a2");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("q2", "*/ a3 2 1");
                c.Add("maxAdj4", "+- 100000 0 q2");
                // With a2 = 20000, a1 = 30000 and a3 = 10000: maxAdj4 = 80000, so a4 lies in
                // [30000, 80000].
                c.Add("a4", "pin a1 adj4 maxAdj4");
                c.Add("dx2", "*/ ss a2 100000");
                c.Add("dx3", "*/ ss a1 200000");
                c.Add("ah", "*/ ss a3 100000");
                // dx1 and dy1 scale a4 by w and h, while dx2, dx3 and ah scale by ss. The x and y
                // lists pair each offset about hc and vc.
                c.Add("dx1", "*/ w a4 200000");
                c.Add("dy1", "*/ h a4 200000");
                c.Add("x8", "+- r 0 ah");
                c.Add("x2", "+- hc 0 dx1");
                c.Add("x7", "+- hc dx1 0");
                c.Add("x3", "+- hc 0 dx2");
                c.Add("x6", "+- hc dx2 0");
                c.Add("x4", "+- hc 0 dx3");
                c.Add("x5", "+- hc dx3 0");
                c.Add("y8", "+- b 0 ah");
                c.Add("y2", "+- vc 0 dy1");
                c.Add("y7", "+- vc dy1 0");
                c.Add("y3", "+- vc 0 dx2");
                c.Add("y6", "+- vc dx2 0");
                c.Add("y4", "+- vc 0 dx3");
                c.Add("y5", "+- vc dx3 0");
                break;
            // Builds outer, middle and inner ellipses from the thicknesses th and thh. It then
            // finds points on them at stAng, enAng and ptAng, and the places where one line meets
            // the outer and inner circles.
            case AutoShapeType.Psc_Explosion3:
                // a5 ≤ 25000 and a1 ≤ 2*a5, so th = ss*a1/100000 is at most twice thh =
                // ss*a5/100000.
                c.Add("a5", "pin 0 adj5 25000");
                c.Add("maxAdj1", "*/ a5 2 1");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                // enAng is pinned to [1, 360] and stAng to [0, 360]. 360 is also the amount the
                // later wraps add or subtract.
                c.Add("enAng", "pin 1 adj3 360");
                c.Add("stAng", "pin 0 adj4 360");
                c.Add("th", "*/ ss a1 100000");
                c.Add("thh", "*/ ss a5 100000");
                c.Add("th2", "*/ th 1 2");
                // rw1 = wd2 + th/2 - thh is the outer half width, rw2 = rw1 - th the inner one,
                // and rw3 the midpoint between them; the rh guides do the same for the height.
                c.Add("rw1", "+- wd2 th2 thh");
                c.Add("rh1", "+- hd2 th2 thh");
                c.Add("rw2", "+- rw1 0 th");
                c.Add("rh2", "+- rh1 0 th");
                c.Add("rw3", "+- rw2 th2 0");
                c.Add("rh3", "+- rh2 th2 0");
                // H is the point on the middle ellipse at enAng, found with the cat2/sat2 pair.
                c.Add("wtH", "sin rw3 enAng");
                c.Add("htH", "cos rh3 enAng");
                c.Add("dxH", "cat2 rw3 htH wtH");
                c.Add("dyH", "sat2 rh3 htH wtH");
                c.Add("xH", "+- hc dxH 0");
                c.Add("yH", "+- vc dyH 0");
                // rI, the smaller inner half size, is the radius of the circle used for the inner
                // intersection.
                c.Add("rI", "min rw2 rh2");
                // u1 to u12 combine the squared offsets of H with rI²: u4 = dxH² - rI² and u5 =
                // dyH² - rI². Then u8 = 1 - u4*u5/(dxH²*dyH²) and u12 = (1 +
                // sqrt(u8))/(u4/(dxH*dyH)).
                c.Add("u1", "*/ dxH dxH 1");
                c.Add("u2", "*/ dyH dyH 1");
                c.Add("u3", "*/ rI rI 1");
                c.Add("u4", "+- u1 0 u3");
                c.Add("u5", "+- u2 0 u3");
                c.Add("u6", "*/ u4 u5 u1");
                c.Add("u7", "*/ u6 1 u2");
                c.Add("u8", "+- 1 0 u7");
                c.Add("u9", "sqrt u8");
                c.Add("u10", "*/ u4 1 dxH");
                c.Add("u11", "*/ u10 1 dyH");
                c.Add("u12", "+/ 1 u9 u11");
                // u0 is the angle whose tangent is u12, scaled by 180/π. u15 adds 360 when it is
                // not positive.
                c.Add("u0", "at2 1 u12");
                c.Add("u13", "*/ u0 180 " + Math.PI);
                c.Add("u14", "+- u13 360 0");
                c.Add("u15", "?: u13 u13 u14");
                // u18 is u15 - enAng, with 360 added when not positive. u21 subtracts 360 when u18
                // exceeds cd2, and maxAng is its absolute value.
                c.Add("u16", "+- u15 0 enAng");
                c.Add("u17", "+- u16 360 0");
                c.Add("u18", "?: u16 u16 u17");
                c.Add("u19", "+- u18 0 cd2");
                c.Add("u20", "+- u18 0 360");
                c.Add("u21", "?: u19 u20 u18");
                c.Add("maxAng", "abs u21");
                // aAng, from adj2, is clamped to [0, maxAng]. ptAng = enAng + aAng is the angle
                // the later A, G and B points use.
                c.Add("aAng", "pin 0 adj2 maxAng");
                c.Add("ptAng", "+- enAng aAng 0");
                c.Add("wtA", "sin rw3 ptAng");
                c.Add("htA", "cos rh3 ptAng");
                c.Add("dxA", "cat2 rw3 htA wtA");
                c.Add("dyA", "sat2 rh3 htA wtA");
                c.Add("xA", "+- hc dxA 0");
                c.Add("yA", "+- vc dyA 0");
                // E lies on the outer ellipse (rw1, rh1) at stAng, built with the same cat2/sat2
                // construction as H.
                c.Add("wtE", "sin rw1 stAng");
                c.Add("htE", "cos rh1 stAng");
                c.Add("dxE", "cat2 rw1 htE wtE");
                c.Add("dyE", "sat2 rh1 htE wtE");
                c.Add("xE", "+- hc dxE 0");
                c.Add("yE", "+- vc dyE 0");
                // dxG/dyG and dxB/dyB are the same offset, thh along ptAng. G adds it to H, and
                // B's formulas subtract dxB and dyB from H.
                c.Add("dxG", "cos thh ptAng");
                c.Add("dyG", "sin thh ptAng");
                c.Add("xG", "+- xH dxG 0");
                c.Add("yG", "+- yH dyG 0");
                c.Add("dxB", "cos thh ptAng");
                c.Add("dyB", "sin thh ptAng");
                c.Add("xB", "+- xH 0 dxB 0");
                c.Add("yB", "+- yH 0 dyB 0");
                // sx1 to sy2 express B (point 1) and G (point 2) relative to the centre (hc, vc).
                c.Add("sx1", "+- xB 0 hc");
                c.Add("sy1", "+- yB 0 vc");
                c.Add("sx2", "+- xG 0 hc");
                c.Add("sy2", "+- yG 0 vc");
                // rO is the smaller outer half size. Scaling x by rO/rw1 and y by rO/rh1 maps the
                // outer ellipse onto a circle of radius rO, so the line through B and G can be
                // intersected with a circle.
                c.Add("rO", "min rw1 rh1");
                c.Add("x1O", "*/ sx1 rO rw1");
                c.Add("y1O", "*/ sy1 rO rh1");
                c.Add("x2O", "*/ sx2 rO rw1");
                c.Add("y2O", "*/ sy2 rO rh1");
                c.Add("dxO", "+- x2O 0 x1O");
                c.Add("dyO", "+- y2O 0 y1O");
                // dO is the length of the segment from point 1 to point 2, and DO = x1O*y2O -
                // x2O*y1O is its cross product; both are inputs of the line-circle intersection.
                c.Add("dO", "mod dxO dyO 0");
                c.Add("q1", "*/ x1O y2O 1");
                c.Add("q2", "*/ x2O y1O 1");
                c.Add("DO", "+- q1 0 q2");
                c.Add("q3", "*/ rO rO 1");
                c.Add("q4", "*/ dO dO 1");
                c.Add("q5", "*/ q3 q4 1");
                c.Add("q6", "*/ DO DO 1");
                c.Add("q7", "+- q5 0 q6");
                // q8 = max(rO²*dO² - DO², 0) is the discriminant floored at 0. So sdelO is a real
                // square root even when the line misses the circle, and in that case the two roots
                // coincide.
                c.Add("q8", "max q7 0");
                c.Add("sdelO", "sqrt q8");
                c.Add("ndyO", "*/ dyO -1 1");
                // sdyO is -1 when dyO < 0 and 1 otherwise, including when dyO is 0.
                c.Add("sdyO", "?: ndyO -1 1");
                c.Add("q9", "*/ sdyO dxO 1");
                c.Add("q10", "*/ q9 sdelO 1");
                c.Add("q11", "*/ DO dyO 1");
                // dxF1 = (DO*dyO + sdyO*dxO*sdelO)/dO², and dxF2 is the same with the sign of the
                // root flipped. dyF1 and dyF2 are (-DO*dxO ± |dyO|*sdelO)/dO². Together they are
                // the two points where the line through points 1 and 2 meets the circle.
                c.Add("dxF1", "+/ q11 q10 q4");
                c.Add("q12", "+- q11 0 q10");
                c.Add("dxF2", "*/ q12 1 q4");
                c.Add("adyO", "abs dyO");
                c.Add("q13", "*/ adyO sdelO 1");
                c.Add("q14", "*/ DO dxO -1");
                c.Add("dyF1", "+/ q14 q13 q4");
                c.Add("q15", "+- q14 0 q13");
                c.Add("dyF2", "*/ q15 1 q4");
                // q20 and q21 are the distances from point 2 (G) to each root. q22 = q21 - q20 > 0
                // means root 1 is nearer, and the nearer root becomes F.
                c.Add("q16", "+- x2O 0 dxF1");
                c.Add("q17", "+- x2O 0 dxF2");
                c.Add("q18", "+- y2O 0 dyF1");
                c.Add("q19", "+- y2O 0 dyF2");
                c.Add("q20", "mod q16 q18 0");
                c.Add("q21", "mod q17 q19 0");
                c.Add("q22", "+- q21 0 q20");
                c.Add("dxF", "?: q22 dxF1 dxF2");
                c.Add("dyF", "?: q22 dyF1 dyF2");
                // sdxF and sdyF scale F back from the circle to the outer ellipse by rw1/rO and
                // rh1/rO, and xF and yF add the centre.
                c.Add("sdxF", "*/ dxF rw1 rO");
                c.Add("sdyF", "*/ dyF rh1 rO");
                c.Add("xF", "+- hc sdxF 0");
                c.Add("yF", "+- vc sdyF 0");
                // The inner ring repeats the intersection on the circle of radius rI, scaling by
                // rw2 and rh2.
                c.Add("x1I", "*/ sx1 rI rw2");
                c.Add("y1I", "*/ sy1 rI rh2");
                c.Add("x2I", "*/ sx2 rI rw2");
                c.Add("y2I", "*/ sy2 rI rh2");
                c.Add("dxI1", "+- x2I 0 x1I");
                c.Add("dyI1", "+- y2I 0 y1I");
                c.Add("dI", "mod dxI1 dyI1 0");
                c.Add("v1", "*/ x1I y2I 1");
                c.Add("v2", "*/ x2I y1I 1");
                c.Add("DI", "+- v1 0 v2");
                c.Add("v3", "*/ rI rI 1");
                c.Add("v4", "*/ dI dI 1");
                c.Add("v5", "*/ v3 v4 1");
                c.Add("v6", "*/ DI DI 1");
                c.Add("v7", "+- v5 0 v6");
                c.Add("v8", "max v7 0");
                c.Add("sdelI", "sqrt v8");
                // The sign factor in v9 is sdyO, the one computed for the outer line.
                c.Add("v9", "*/ sdyO dxI1 1");
                c.Add("v10", "*/ v9 sdelI 1");
                c.Add("v11", "*/ DI dyI1 1");
                c.Add("dxC1", "+/ v11 v10 v4");
                c.Add("v12", "+- v11 0 v10");
                c.Add("dxC2", "*/ v12 1 v4");
                c.Add("adyI", "abs dyI1");
                c.Add("v13", "*/ adyI sdelI 1");
                c.Add("v14", "*/ DI dxI1 -1");
                c.Add("dyC1", "+/ v14 v13 v4");
                c.Add("v15", "+- v14 0 v13");
                c.Add("dyC2", "*/ v15 1 v4");
                // Here the distances are measured from point 1 (x1I, y1I), so C is the root nearer
                // to point 1.
                c.Add("v16", "+- x1I 0 dxC1");
                c.Add("v17", "+- x1I 0 dxC2");
                c.Add("v18", "+- y1I 0 dyC1");
                c.Add("v19", "+- y1I 0 dyC2");
                c.Add("v20", "mod v16 v18 0");
                c.Add("v21", "mod v17 v19 0");
                c.Add("v22", "+- v21 0 v20");
                c.Add("dxC", "?: v22 dxC1 dxC2");
                c.Add("dyC", "?: v22 dyC1 dyC2");
                c.Add("sdxC", "*/ dxC rw2 rI");
                c.Add("sdyC", "*/ dyC rh2 rI");
                c.Add("xC", "+- hc sdxC 0");
                c.Add("yC", "+- vc sdyC 0");
                // istAng is C's angle scaled to degrees, with 360 added when it is not positive.
                c.Add("ist00", "at2 sdxC sdyC");
                c.Add("ist0", "*/ ist00 180 " + Math.PI);
                c.Add("ist1", "+- ist0 360 0");
                c.Add("istAng", "?: ist0 ist0 ist1");
                // iswAng = stAng - istAng, minus 360 when that is positive. With stAng pinned to
                // at most 360 and istAng positive, iswAng ends up not positive.
                c.Add("isw1", "+- stAng 0 istAng");
                c.Add("isw2", "+- isw1 0 360");
                c.Add("iswAng", "?: isw1 isw2 isw1");
                // p3 is the distance between F and C, and p5 compares half of it with thh.
                c.Add("p1", "+- xF 0 xC");
                c.Add("p2", "+- yF 0 yC");
                c.Add("p3", "mod p1 p2 0");
                c.Add("p4", "*/ p3 1 2");
                c.Add("p5", "+- p4 0 thh");
                // When p5 > 0, F and C replace G and B in xGp..yBp; otherwise G and B are kept.
                c.Add("xGp", "?: p5 xF xG");
                c.Add("yGp", "?: p5 yF yG");
                c.Add("xBp", "?: p5 xC xB");
                c.Add("yBp", "?: p5 yC yB");
                // en2 is F's angle scaled to degrees and made positive. swAng = en2 - stAng, with
                // 360 added when it is not positive.
                c.Add("en00", "at2 sdxF sdyF");
                c.Add("en0", "*/ en00 180 " + Math.PI);
                c.Add("en1", "+- en0 360 0");
                c.Add("en2", "?: en0 en0 en1");
                c.Add("sw0", "+- en2 0 stAng");
                c.Add("sw1", "+- sw0 360 0");
                c.Add("swAng", "?: sw0 sw0 sw1");
                c.Add("wtI", "sin rw3 stAng");
                c.Add("htI", "cos rh3 stAng");
                c.Add("dxI", "cat2 rw3 htI wtI");
                c.Add("dyI", "sat2 rh3 htI wtI");
                c.Add("xI", "+- hc dxI 0");
                c.Add("yI", "+- vc dyI 0");
                // aI, aA and aB offset stAng and ptAng by cd4 or cd2.
                c.Add("aI", "+- stAng 0 cd4");
                c.Add("aA", "+- ptAng cd4 0");
                c.Add("aB", "+- ptAng cd2 0");
                // The text box uses the outer half sizes rw1 and rh1 rather than wd2 and hd2.
                c.Add("idx", "cos rw1 45");
                c.Add("idy", "sin rh1 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // Bevel-rectangle guides use the built-in ssd6 as a fixed inset with no adjust value,
            // and il is a fixed fraction of it.
            case AutoShapeType.Psc_BevelRectangle:
                c.Add("x2", "+- r 0 ssd6");
                c.Add("y2", "+- b 0 ssd6");
                c.Add("il", "*/ ssd6 29289 100000");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 il");
                break;
            // Only ir and ib are set, at three quarters of w and h.
            case AutoShapeType.diamond:
                c.Add("ir", "*/ w 3 4");
                c.Add("ib", "*/ h 3 4");
                break;
            // Fixed fractions of the width at two, three and four fifths and at nine tenths; for w
            // = 100 they are 40, 60, 80 and 90.
            case AutoShapeType.Psc_FlowChartConnector:
                c.Add("x3", "*/ w 2 5");
                c.Add("x4", "*/ w 3 5");
                c.Add("x5", "*/ w 4 5");
                c.Add("x6", "*/ w 9 10");
                break;
            // One guide: x2 at seven eighths of the width; for w = 80 it is 70.
            case AutoShapeType.hexagon:
                c.Add("x2", "*/ w 7 8");
                break;
            // Two fixed fractions of the height over 21600; they scale with h only.
            case AutoShapeType.Psc_FlowChartOffpageConnector:
                c.Add("y1", "*/ h 17322 21600");
                c.Add("y2", "*/ h 20172 21600");
                break;
            // Fixed fractions of w and h over 21600; no adjust value is read.
            case AutoShapeType.Psc_FlowChartSort:
                c.Add("y2", "*/ h 3675 21600");
                c.Add("y8", "*/ h 20782 21600");
                c.Add("x3", "*/ w 9298 21600");
                c.Add("x4", "*/ w 12286 21600");
                c.Add("x5", "*/ w 18595 21600");
                break;
            // The text box is a fixed fraction of each side.
            case AutoShapeType.flowChartMagneticDisk:
                c.Add("il", "*/ w 1018 21600");
                c.Add("ir", "*/ w 20582 21600");
                c.Add("it", "*/ h 3163 21600");
                c.Add("ib", "*/ h 18437 21600");
                break;
            // x2 is four fifths of the width.
            case AutoShapeType.Psc_FlowChartCollate:
                c.Add("x2", "*/ w 4 5");
                break;
            // x3 and x4 are four fifths and nine tenths of the width; for w = 100 they are 80 and
            // 90.
            case AutoShapeType.Psc_FlowChartPunchedCard:
                c.Add("x3", "*/ w 4 5");
                c.Add("x4", "*/ w 9 10");
                break;
            // Same centred text box as the flowchart decision case.
            case AutoShapeType.Psc_FlowChartAlternateProcess:
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // y1 is four fifths of the height.
            case AutoShapeType.Psc_FlowChartDelay:
                c.Add("y1", "*/ h 4 5");
                break;
            // y2 sits at nine tenths of the height and ib at four fifths.
            case AutoShapeType.Psc_FlowChartOr:
                c.Add("y2", "*/ h 9 10");
                c.Add("ib", "*/ h 4 5");
                break;
            // Same centred text box again.
            case AutoShapeType.Psc_FlowChartProcess:
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // The same centred text box for the predefined process.
            case AutoShapeType.Psc_FlowChartPredefinedProcess:
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // Same two insets as the diamond case.
            case AutoShapeType.Psc_UpDownArrowHorizontalLine:
                c.Add("ir", "*/ w 3 4");
                c.Add("ib", "*/ h 3 4");
                break;
            // The same two insets once more.
            case AutoShapeType.Psc_LeftRightArrowVerticalLine:
                c.Add("ir", "*/ w 3 4");
                c.Add("ib", "*/ h 3 4");
                break;
            // x2 sits at three quarters of the width.
            case AutoShapeType.Psc_BallonRectangleWithFoldedLeftCorner:
                c.Add("x2", "*/ w 3 4");
                break;
            // Same single guide as the previous case.
            case AutoShapeType.Psc_BallonRectangleWithFoldedTopCorner:
                c.Add("x2", "*/ w 3 4");
                break;
            // x2 sits at five sixths of the width.
            case AutoShapeType.Psc_RoundedRectangleWithRoundedCorners:
                c.Add("x2", "*/ w 5 6");
                break;
            // Pentagon text box: like the centred box, but without an il entry.
            case AutoShapeType.pentagon:
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // Centred text box plus the diagonal angle ang, scaled to degrees in ang1.
            case AutoShapeType.heptagon:
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                c.Add("ang", "at2 w h");
                c.Add("ang1", "*/ ang 180 " + Math.PI);
                break;
            // y3 sits at five sixths of the height.
            case AutoShapeType.Psc_FlowChartHeptagon:
                c.Add("y3", "*/ h 5 6");
                break;
            // x2 sits at two thirds of the width.
            case AutoShapeType.hexagon2:
                c.Add("x2", "*/ w 2 3");
                break;
            // x2 sits at five sixths of the width.
            case AutoShapeType.Psc_FlowChartHexagon2:
                c.Add("x2", "*/ w 5 6");
                break;
            // Star guides at fixed fractions over 21600. The index numbers in the names are not
            // consecutive, and only the listed ones are produced.
            case AutoShapeType.star5:
                c.Add("x5", "*/ w 4627 21600");
                c.Add("x12", "*/ w 8485 21600");
                c.Add("x21", "*/ w 16702 21600");
                c.Add("x24", "*/ w 14522 21600");
                c.Add("y3", "*/ h 6320 21600");
                c.Add("y6", "*/ h 8615 21600");
                c.Add("y9", "*/ h 13937 21600");
                c.Add("y18", "*/ h 13290 21600");
                break;
            // Irregular-seal points at fixed fractions over 21600, for selected x and y indices
            // only.
            case AutoShapeType.Psc_IrregularSeal2:
                c.Add("x2", "*/ w 9722 21600");
                c.Add("x5", "*/ w 5372 21600");
                c.Add("x16", "*/ w 11612 21600");
                c.Add("x19", "*/ w 14640 21600");
                c.Add("y2", "*/ h 1887 21600");
                c.Add("y3", "*/ h 6382 21600");
                c.Add("y8", "*/ h 12877 21600");
                c.Add("y14", "*/ h 19712 21600");
                c.Add("y16", "*/ h 18842 21600");
                c.Add("y17", "*/ h 15935 21600");
                c.Add("y24", "*/ h 6645 21600");
                break;
            // Donut guides: the inner half sizes iwd2 and ihd2 are wd2 and hd2 times a/50000. So a
            // = 50000 gives the full half sizes and a = 0 collapses them; with wd2 = 100 and a =
            // 25000, iwd2 = 50.
            case AutoShapeType.donut:
                c.Add("a", "pin 0 adj 50000");
                c.Add("iwd2", "*/ wd2 a 50000");
                c.Add("ihd2", "*/ hd2 a 50000");
                // sdx and sdy are offsets on the inner ellipse at the literal angle, placed
                // symmetrically about the centre. yAdj is the top of the inner ellipse.
                c.Add("sdx", "cos iwd2 45");
                c.Add("sdy", "sin ihd2 45");
                c.Add("sx1", "+- hc 0 sdx");
                c.Add("sx2", "+- hc sdx 0");
                c.Add("sy1", "+- vc 0 sdy");
                c.Add("sy2", "+- vc sdy 0");
                c.Add("yAdj", "+- vc 0 ihd2");
                break;
            // Seal guides: the outer points repeat the irregularSeal2 formulas, with swd2, shd2
            // and svc scaled by hf and vf. The inner ring scales them by a/50000.
            case AutoShapeType.seal24:
                c.Add("a", "pin 0 adj 50000");
                c.Add("swd2", "*/ wd2 hf 100000");
                c.Add("shd2", "*/ hd2 vf 100000");
                c.Add("svc", "*/ vc  vf 100000");
                c.Add("dx1", "cos swd2 18");
                c.Add("dx2", "cos swd2 306");
                c.Add("dy1", "sin shd2 18");
                c.Add("dy2", "sin shd2 306");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("y1", "+- svc 0 dy1");
                c.Add("y2", "+- svc 0 dy2");
                // iwd2 and ihd2 derive from the scaled half sizes swd2 and shd2, so hf and vf also
                // shrink the inner points.
                c.Add("iwd2", "*/ swd2 a 50000");
                c.Add("ihd2", "*/ shd2 a 50000");
                c.Add("sdx1", "cos iwd2 342");
                c.Add("sdx2", "cos iwd2 54");
                c.Add("sdy1", "sin ihd2 54");
                c.Add("sdy2", "sin ihd2 342");
                c.Add("sx1", "+- hc 0 sdx1");
                c.Add("sx2", "+- hc 0 sdx2");
                c.Add("sx3", "+- hc sdx2 0");
                c.Add("sx4", "+- hc sdx1 0");
                c.Add("sy1", "+- svc 0 sdy1");
                c.Add("sy2", "+- svc 0 sdy2");
                c.Add("sy3", "+- svc ihd2 0");
                c.Add("yAdj", "+- svc 0 ihd2");
                break;
            // Eight-point seal: outer offsets come from wd2 and hd2 at the literal angle, and
            // inner ones are fixed ratios over 100000 of iwd2 and ihd2, each mirrored about hc and
            // vc.
            case AutoShapeType.seal8:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dx1", "cos wd2 45");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc dx1 0");
                c.Add("dy1", "sin hd2 45");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc dy1 0");
                c.Add("iwd2", "*/ wd2 a 50000");
                c.Add("ihd2", "*/ hd2 a 50000");
                c.Add("sdx1", "*/ iwd2 92388 100000");
                c.Add("sdx2", "*/ iwd2 38268 100000");
                c.Add("sdy1", "*/ ihd2 92388 100000");
                c.Add("sdy2", "*/ ihd2 38268 100000");
                c.Add("sx1", "+- hc 0 sdx1");
                c.Add("sx2", "+- hc 0 sdx2");
                c.Add("sx3", "+- hc sdx2 0");
                c.Add("sx4", "+- hc sdx1 0");
                c.Add("sy1", "+- vc 0 sdy1");
                c.Add("sy2", "+- vc 0 sdy2");
                c.Add("sy3", "+- vc sdy2 0");
                c.Add("sy4", "+- vc sdy1 0");
                c.Add("yAdj", "+- vc 0 ihd2");
                break;
            // Sixteen-point seal: outer and inner offsets are fixed ratios over 100000 of the half
            // sizes. Every x pairs with a mirrored x on the other side of hc (x1 with x6, sx1 with
            // sx8), and the same holds for y about vc.
            case AutoShapeType.seal16:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dx1", "*/ wd2 92388 100000");
                c.Add("dx2", "*/ wd2 70711 100000");
                c.Add("dx3", "*/ wd2 38268 100000");

                c.Add("dy1", "*/ hd2 92388 100000");
                c.Add("dy2", "*/ hd2 70711 100000");
                c.Add("dy3", "*/ hd2 38268 100000");

                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc 0 dx3");
                c.Add("x4", "+- hc dx3 0");
                c.Add("x5", "+- hc dx2 0");
                c.Add("x6", "+- hc dx1 0");

                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc 0 dy3");
                c.Add("y4", "+- vc dy3 0");
                c.Add("y5", "+- vc dy2 0");
                c.Add("y6", "+- vc dy1 0");

                c.Add("iwd2", "*/ wd2 a 50000");
                c.Add("ihd2", "*/ hd2 a 50000");
                c.Add("sdx1", "*/ iwd2 98079 100000");
                c.Add("sdx2", "*/ iwd2 83147 100000");
                c.Add("sdx3", "*/ iwd2 55557 100000");
                c.Add("sdx4", "*/ iwd2 19509 100000");

                c.Add("sdy1", "*/ ihd2 98079 100000");
                c.Add("sdy2", "*/ ihd2 83147 100000");
                c.Add("sdy3", "*/ ihd2 55557 100000");
                c.Add("sdy4", "*/ ihd2 19509 100000");

                c.Add("sx1", "+- hc 0 sdx1");
                c.Add("sx2", "+- hc 0 sdx2");
                c.Add("sx3", "+- hc 0 sdx3");
                c.Add("sx4", "+- hc 0 sdx4");
                c.Add("sx5", "+- hc sdx4 0");
                c.Add("sx6", "+- hc sdx3 0");
                c.Add("sx7", "+- hc sdx2 0");
                c.Add("sx8", "+- hc sdx1 0");

                c.Add("sy1", "+- vc 0 sdy1");
                c.Add("sy2", "+- vc 0 sdy2");
                c.Add("sy3", "+- vc 0 sdy3");
                c.Add("sy4", "+- vc 0 sdy4");
                c.Add("sy5", "+- vc sdy4 0");
                c.Add("sy6", "+- vc sdy3 0");
                c.Add("sy7", "+- vc sdy2 0");
                c.Add("sy8", "+- vc sdy1 0");

                // The text box uses the inner half sizes, so it shrinks as a decreases; yAdj is
                // the top of the inner ellipse.
                c.Add("idx", "cos iwd2 45");
                c.Add("idy", "sin ihd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("it", "+- vc 0 idy");
                c.Add("ir", "+- hc idx 0");
                c.Add("ib", "+- vc idy 0");
                c.Add("yAdj", "+- vc 0 ihd2");
                break;
            // Twelve-point seal: outer offsets use cos/sin with literal angles, and inner ones are
            // fixed ratios of iwd2 and ihd2.
            case AutoShapeType.seal12:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dx1", "cos wd2 15");
                c.Add("dx2", "cos wd2 30");
                c.Add("dx3", "cos wd2 45");
                // 'val x' takes x as is, so dx4 and dy4 are the built-ins wd4 and hd4 unchanged.
                c.Add("dx4", "val wd4");
                c.Add("dx5", "cos wd2 75");
                c.Add("dy1", "sin hd2 75");
                c.Add("dy2", "sin hd2 60");
                c.Add("dy3", "sin hd2 45");
                c.Add("dy4", "val hd4");
                c.Add("dy5", "sin hd2 15");
                // x1 to x10 and y1 to y10 mirror dx1..dx5 and dy1..dy5 about the centre, with the
                // first offset farthest out.
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc 0 dx3");
                c.Add("x4", "+- hc 0 dx4");
                c.Add("x5", "+- hc 0 dx5");
                c.Add("x6", "+- hc dx5 0");
                c.Add("x7", "+- hc dx4 0");
                c.Add("x8", "+- hc dx3 0");
                c.Add("x9", "+- hc dx2 0");
                c.Add("x10", "+- hc dx1 0");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc 0 dy3");
                c.Add("y4", "+- vc 0 dy4");
                c.Add("y5", "+- vc 0 dy5");
                c.Add("y6", "+- vc dy5 0");
                c.Add("y7", "+- vc dy4 0");
                c.Add("y8", "+- vc dy3 0");
                c.Add("y9", "+- vc dy2 0");
                c.Add("y10", "+- vc dy1 0");
                // iwd2 and ihd2 start the inner ring, scaled by a/50000.
                c.Add("iwd2", "*/ wd2 a 50000");
                c.Add("ihd2", "*/ hd2 a 50000");
                c.Add("sdx1", "*/ iwd2 99144 100000");
                c.Add("sdx2", "*/ iwd2 92388 100000");
                c.Add("sdx3", "*/ iwd2 79335 100000");
                c.Add("sdx4", "*/ iwd2 60876 100000");
                c.Add("sdx5", "*/ iwd2 38268 100000");
                c.Add("sdx6", "*/ iwd2 13053 100000");
                c.Add("sdy1", "*/ ihd2 99144 100000");
                c.Add("sdy2", "*/ ihd2 92388 100000");
                c.Add("sdy3", "*/ ihd2 79335 100000");
                c.Add("sdy4", "*/ ihd2 60876 100000");
                c.Add("sdy5", "*/ ihd2 38268 100000");
                c.Add("sdy6", "*/ ihd2 13053 100000");
                c.Add("sx1", "+- hc 0 sdx1");
                c.Add("sx2", "+- hc 0 sdx2");
                c.Add("sx3", "+- hc 0 sdx3");
                c.Add("sx4", "+- hc 0 sdx4");
                c.Add("sx5", "+- hc 0 sdx5");
                c.Add("sx6", "+- hc 0 sdx6");
                c.Add("sx7", "+- hc sdx6 0");
                c.Add("sx8", "+- hc sdx5 0");
                c.Add("sx9", "+- hc sdx4 0");
                c.Add("sx10", "+- hc sdx3 0");
                c.Add("sx11", "+- hc sdx2 0");
                c.Add("sx12", "+- hc sdx1 0");
                c.Add("sy1", "+- vc 0 sdy1");
                c.Add("sy2", "+- vc 0 sdy2");
                c.Add("sy3", "+- vc 0 sdy3");
                c.Add("sy4", "+- vc 0 sdy4");
                c.Add("sy5", "+- vc 0 sdy5");
                c.Add("sy6", "+- vc 0 sdy6");
                c.Add("sy7", "+- vc sdy6 0");
                c.Add("sy8", "+- vc sdy5 0");
                c.Add("sy9", "+- vc sdy4 0");
                c.Add("sy10", "+- vc sdy3 0");
                c.Add("sy11", "+- vc sdy2 0");
                c.Add("sy12", "+- vc sdy1 0");
                c.Add("idx", "cos iwd2 45");
                c.Add("idy", "sin ihd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("it", "+- vc 0 idy");
                c.Add("ir", "+- hc idx 0");
                c.Add("ib", "+- vc idy 0");
                c.Add("yAdj", "+- vc 0 ihd2");
                break;
            // Thirty-two-point seal: same layout as the sixteen-point seal, with seven outer and
            // eight inner offsets per side. Most are ratios over 100000, and dx4/dy4 use cos and
            // sin.
            case AutoShapeType.seal32:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dx1", "*/ wd2 98079 100000");
                c.Add("dx2", "*/ wd2 92388 100000");
                c.Add("dx3", "*/ wd2 83147 100000");
                c.Add("dx4", "cos wd2 45");
                c.Add("dx5", "*/ wd2 55557 100000");
                c.Add("dx6", "*/ wd2 38268 100000");
                c.Add("dx7", "*/ wd2 19509 100000");
                c.Add("dy1", "*/ hd2 98079 100000");
                c.Add("dy2", "*/ hd2 92388 100000");
                c.Add("dy3", "*/ hd2 83147 100000");
                c.Add("dy4", "sin hd2 45");
                c.Add("dy5", "*/ hd2 55557 100000");
                c.Add("dy6", "*/ hd2 38268 100000");
                c.Add("dy7", "*/ hd2 19509 100000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc 0 dx3");
                c.Add("x4", "+- hc 0 dx4");
                c.Add("x5", "+- hc 0 dx5");
                c.Add("x6", "+- hc 0 dx6");
                c.Add("x7", "+- hc 0 dx7");
                c.Add("x8", "+- hc dx7 0");
                c.Add("x9", "+- hc dx6 0");
                c.Add("x10", "+- hc dx5 0");
                c.Add("x11", "+- hc dx4 0");
                c.Add("x12", "+- hc dx3 0");
                c.Add("x13", "+- hc dx2 0");
                c.Add("x14", "+- hc dx1 0");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc 0 dy3");
                c.Add("y4", "+- vc 0 dy4");
                c.Add("y5", "+- vc 0 dy5");
                c.Add("y6", "+- vc 0 dy6");
                c.Add("y7", "+- vc 0 dy7");
                c.Add("y8", "+- vc dy7 0");
                c.Add("y9", "+- vc dy6 0");
                c.Add("y10", "+- vc dy5 0");
                c.Add("y11", "+- vc dy4 0");
                c.Add("y12", "+- vc dy3 0");
                c.Add("y13", "+- vc dy2 0");
                c.Add("y14", "+- vc dy1 0");
                // The inner offsets sdx1 to sdx8 scale iwd2, and sx1 to sx16 place them from far
                // left to far right about hc.
                c.Add("iwd2", "*/ wd2 a 50000");
                c.Add("ihd2", "*/ hd2 a 50000");
                c.Add("sdx1", "*/ iwd2 99518 100000");
                c.Add("sdx2", "*/ iwd2 95694 100000");
                c.Add("sdx3", "*/ iwd2 88192 100000");
                c.Add("sdx4", "*/ iwd2 77301 100000");
                c.Add("sdx5", "*/ iwd2 63439 100000");
                c.Add("sdx6", "*/ iwd2 47140 100000");
                c.Add("sdx7", "*/ iwd2 29028 100000");
                c.Add("sdx8", "*/ iwd2 9802 100000");
                c.Add("sdy1", "*/ ihd2 99518 100000");
                c.Add("sdy2", "*/ ihd2 95694 100000");
                c.Add("sdy3", "*/ ihd2 88192 100000");
                c.Add("sdy4", "*/ ihd2 77301 100000");
                c.Add("sdy5", "*/ ihd2 63439 100000");
                c.Add("sdy6", "*/ ihd2 47140 100000");
                c.Add("sdy7", "*/ ihd2 29028 100000");
                c.Add("sdy8", "*/ ihd2 9802 100000");
                c.Add("sx1", "+- hc 0 sdx1");
                c.Add("sx2", "+- hc 0 sdx2");
                c.Add("sx3", "+- hc 0 sdx3");
                c.Add("sx4", "+- hc 0 sdx4");
                c.Add("sx5", "+- hc 0 sdx5");
                c.Add("sx6", "+- hc 0 sdx6");
                c.Add("sx7", "+- hc 0 sdx7");
                c.Add("sx8", "+- hc 0 sdx8");
                c.Add("sx9", "+- hc sdx8 0");
                c.Add("sx10", "+- hc sdx7 0");
                c.Add("sx11", "+- hc sdx6 0");
                c.Add("sx12", "+- hc sdx5 0");
                c.Add("sx13", "+- hc sdx4 0");
                c.Add("sx14", "+- hc sdx3 0");
                c.Add("sx15", "+- hc sdx2 0");
                c.Add("sx16", "+- hc sdx1 0");
                c.Add("sy1", "+- vc 0 sdy1");
                c.Add("sy2", "+- vc 0 sdy2");
                c.Add("sy3", "+- vc 0 sdy3");
                c.Add("sy4", "+- vc 0 sdy4");
                c.Add("sy5", "+- vc 0 sdy5");
                c.Add("sy6", "+- vc 0 sdy6");
                c.Add("sy7", "+- vc 0 sdy7");
                c.Add("sy8", "+- vc 0 sdy8");
                c.Add("sy9", "+- vc sdy8 0");
                c.Add("sy10", "+- vc sdy7 0");
                c.Add("sy11", "+- vc sdy6 0");
                c.Add("sy12", "+- vc sdy5 0");
                c.Add("sy13", "+- vc sdy4 0");
                c.Add("sy14", "+- vc sdy3 0");
                c.Add("sy15", "+- vc sdy2 0");
                c.Add("sy16", "+- vc sdy1 0");
                c.Add("idx", "cos iwd2 45");
                c.Add("idy", "sin ihd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("it", "+- vc 0 idy");
                c.Add("ir", "+- hc idx 0");
                c.Add("ib", "+- vc idy 0");
                c.Add("yAdj", "+- vc 0 ihd2");
                break;
            // Ribbon guides: a1 ≤ 33333 sets the band height and a2 in [25000, 75000] the width of
            // the middle part. The x guides step in from x2 and x9 by the built-ins wd8 and wd32.
            case AutoShapeType.ribbon:
                c.Add("a1", "pin 0 adj1 33333");
                c.Add("a2", "pin 25000 adj2 75000");
                c.Add("x10", "+- r 0 wd8");
                // dx2 = w*a2/200000 is half the middle width, so a2 = 50000 puts x2 and x9 a
                // quarter of the width from hc.
                c.Add("dx2", "*/ w a2 200000");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x9", "+- hc dx2 0");
                c.Add("x3", "+- x2 wd32 0");
                c.Add("x8", "+- x9 0 wd32");
                c.Add("x5", "+- x2 wd8 0");
                c.Add("x6", "+- x9 0 wd8");
                c.Add("x4", "+- x5 0 wd32");
                c.Add("x7", "+- x6 wd32 0");
                // With h = 100 and a1 = 20000: dy1 = 10, dy2 = 20 and hR = 5. So y1 = b - 10, y2 =
                // b - 20, y4 = t + 20, y6 = b - 5 and y7 = y1 - 5.
                c.Add("dy1", "*/ h a1 200000");
                c.Add("y1", "+- b 0 dy1");
                c.Add("dy2", "*/ h a1 100000");
                c.Add("y2", "+- b 0 dy2");
                c.Add("y4", "+- t dy2 0");
                c.Add("y3", "+/ y4 b 2");
                c.Add("hR", "*/ h a1 400000");
                c.Add("y6", "+- b 0 hR");
                c.Add("y7", "+- y1 0 hR");
                break;
            // Same as the ribbon case, but the vertical guides are measured from the top: y1 and
            // y2 are plain shares of h, y4 = b - y2 and y3 is half of y4.
            case AutoShapeType.ribbon2:
                c.Add("a1", "pin 0 adj1 33333");
                c.Add("a2", "pin 25000 adj2 75000");
                c.Add("x10", "+- r 0 wd8");
                c.Add("dx2", "*/ w a2 200000");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x9", "+- hc dx2 0");
                c.Add("x3", "+- x2 wd32 0");
                c.Add("x8", "+- x9 0 wd32");
                c.Add("x5", "+- x2 wd8 0");
                c.Add("x6", "+- x9 0 wd8");
                c.Add("x4", "+- x5 0 wd32");
                c.Add("x7", "+- x6 wd32 0");
                c.Add("y1", "*/ h a1 200000");
                c.Add("y2", "*/ h a1 100000");
                c.Add("y4", "+- b 0 y2");
                c.Add("y3", "*/ y4 1 2");
                c.Add("hR", "*/ h a1 400000");
                c.Add("y5", "+- b 0 hR");
                c.Add("y6", "+- y2 0 hR");
                break;
            // Ellipse-ribbon guides: a1 ≤ 100000, a2 in [25000, 75000], and a3 pinned to [max(0,
            // a1 - (100000 - a1)/2), a1]. With a1 = 80000: q10 = 20000, q11 = 10000 and q12 =
            // 70000, so a3 lies in [70000, 80000].
            case AutoShapeType.Psc_EllipseRibbon:
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 25000 adj2 75000");
                c.Add("q10", "+- 100000 0 a1");
                c.Add("q11", "*/ q10 1 2");
                c.Add("q12", "+- a1 0 q11");
                c.Add("minAdj3", "max 0 q12");
                c.Add("a3", "pin minAdj3 adj3 a1");
                c.Add("dx2", "*/ w a2 200000");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- x2 wd8 0");
                c.Add("x4", "+- r 0 x3");
                c.Add("x5", "+- r 0 x2");
                c.Add("x6", "+- r 0 wd8");
                c.Add("dy1", "*/ h a3 100000");
                // f1 = 4*dy1/w and q2 = x3 - x3²/w make u1 = 4*dy1*x3*(w - x3)/w². That is a
                // parabola which is 0 at x = 0 and x = w and reaches dy1 at w/2, and each y guide
                // is b minus such a height.
                c.Add("f1", "*/ 4 dy1 w");
                c.Add("q111", "*/ x3 x3 w");
                c.Add("q2", "+- x3 0 q111");
                c.Add("u1", "*/ f1 q2 1");
                c.Add("y1", "+- b 0 u1");
                c.Add("cx1", "*/ x3 1 2");
                c.Add("cu1", "*/ f1 cx1 1");
                c.Add("cy1", "+- b 0 cu1");
                c.Add("cx2", "+- r 0 cx1");
                c.Add("q1", "*/ h a1 100000");
                // dy3 = h*a1/100000 - dy1 is the extra height from a1 over a3. It is added to the
                // parabola values to form the second set of heights.
                c.Add("dy3", "+- q1 0 dy1");
                c.Add("q3", "*/ x2 x2 w");
                c.Add("q4", "+- x2 0 q3");
                c.Add("q5", "*/ f1 q4 1");
                c.Add("u3", "+- q5 dy3 0");
                c.Add("y3", "+- b 0 u3");
                c.Add("q6", "+- dy1 dy3 u3");
                c.Add("q7", "+- q6 dy1 0");
                c.Add("cu3", "+- q7 dy3 0");
                c.Add("cy3", "+- b 0 cu3");
                // rh = b - q1 is added to q5, u3 and the control offsets to form y5, y6, cy4 and
                // cy6.
                c.Add("rh", "+- b 0 q1");
                c.Add("q8", "*/ dy1 14 16");
                c.Add("u2", "+/ q8 rh 2");
                c.Add("y2", "+- b 0 u2");
                c.Add("u5", "+- q5 rh 0");
                c.Add("y5", "+- b 0 u5");
                c.Add("u6", "+- u3 rh 0");
                c.Add("y6", "+- b 0 u6");
                c.Add("cx4", "*/ x2 1 2");
                c.Add("q9", "*/ f1 cx4 1");
                c.Add("cu4", "+- q9 rh 0");
                c.Add("cy4", "+- b 0 cu4");
                c.Add("cx5", "+- r 0 cx4");
                c.Add("cu6", "+- cu3 rh 0");
                c.Add("cy6", "+- b 0 cu6");
                c.Add("u7", "+- u1 dy3 0");
                c.Add("y7", "+- b 0 u7");
                // cu7 = 2*q1 - u7.
                c.Add("cu7", "+- q1 q1 u7");
                c.Add("cy7", "+- b 0 cu7");
                break;
            // Same guides as the previous ellipse ribbon, but the heights are used directly as y
            // values from the top instead of being subtracted from b.
            case AutoShapeType.Psc_EllipseRibbon2:
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("a2", "pin 25000 adj2 75000");
                c.Add("q10", "+- 100000 0 a1");
                c.Add("q11", "*/ q10 1 2");
                c.Add("q12", "+- a1 0 q11");
                c.Add("minAdj3", "max 0 q12");
                c.Add("a3", "pin minAdj3 adj3 a1");
                c.Add("dx2", "*/ w a2 200000");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- x2 wd8 0");
                c.Add("x4", "+- r 0 x3");
                c.Add("x5", "+- r 0 x2");
                c.Add("x6", "+- r 0 wd8");
                c.Add("dy1", "*/ h a3 100000");
                c.Add("f1", "*/ 4 dy1 w");
                c.Add("q111", "*/ x3 x3 w");
                c.Add("q2", "+- x3 0 q111");
                c.Add("y1", "*/ f1 q2 1");
                c.Add("cx1", "*/ x3 1 2");
                c.Add("cy1", "*/ f1 cx1 1");
                c.Add("cx2", "+- r 0 cx1");
                c.Add("q1", "*/ h a1 100000");
                c.Add("dy3", "+- q1 0 dy1");
                c.Add("q3", "*/ x2 x2 w");
                c.Add("q4", "+- x2 0 q3");
                c.Add("q5", "*/ f1 q4 1");
                c.Add("y3", "+- q5 dy3 0");
                c.Add("q6", "+- dy1 dy3 y3");
                c.Add("q7", "+- q6 dy1 0");
                c.Add("cy3", "+- q7 dy3 0");
                c.Add("rh", "+- b 0 q1");
                c.Add("q8", "*/ dy1 14 16");
                c.Add("y2", "+/ q8 rh 2");
                c.Add("y5", "+- q5 rh 0");
                c.Add("y6", "+- y3 rh 0");
                c.Add("cx4", "*/ x2 1 2");
                c.Add("q9", "*/ f1 cx4 1");
                c.Add("cy4", "+- q9 rh 0");
                c.Add("cx5", "+- r 0 cx4");
                c.Add("cy6", "+- cy3 rh 0");
                c.Add("y7", "+- y1 dy3 0");
                c.Add("cy7", "+- q1 q1 y7");
                // y8 = b - dy1 is the only guide here measured from the bottom.
                c.Add("y8", "+- b 0 dy1");
                break;
            // Vertical-scroll guides: a ≤ 25000, so ch = ss*a/100000 is at most a quarter of the
            // shorter side. With ss = 200 and a = 12500: ch = 25, ch2 = 12.5, ch4 = 6.25, x3 =
            // 37.5, x4 = 50, x6 = r - 25, x7 = r - 12.5 and x5 = r - 37.5.
            case AutoShapeType.verticalScroll:
                c.Add("a", "pin 0 adj 25000");
                c.Add("ch", "*/ ss a 100000");
                c.Add("ch2", "*/ ch 1 2");
                c.Add("ch4", "*/ ch 1 4");
                c.Add("x3", "+- ch ch2 0");
                c.Add("x4", "+- ch ch 0");
                c.Add("x6", "+- r 0 ch");
                c.Add("x7", "+- r 0 ch2");
                c.Add("x5", "+- x6 0 ch2");
                c.Add("y3", "+- b 0 ch");
                c.Add("y4", "+- b 0 ch2");
                break;
            // The horizontal scroll swaps the roles: the y guides step in by ch and ch2 from the
            // top and bottom, and only x3 and x4 are measured from r.
            case AutoShapeType.horizontalScroll:
                c.Add("a", "pin 0 adj 25000");
                c.Add("ch", "*/ ss a 100000");
                c.Add("ch2", "*/ ch 1 2");
                c.Add("ch4", "*/ ch 1 4");
                c.Add("y3", "+- ch ch2 0");
                c.Add("y4", "+- ch ch 0");
                c.Add("y6", "+- b 0 ch");
                c.Add("y7", "+- b 0 ch2");
                c.Add("y5", "+- y6 0 ch2");
                c.Add("x3", "+- r 0 ch");
                c.Add("x4", "+- r 0 ch2");
                break;
            // Wave guides: a1 ≤ 20000 sets the amplitude y1 as a share of h, and a2 in [-10000,
            // 10000] shifts the wave sideways. dy2 = 10*y1/3 spreads y2 and y3 around y1, and y5
            // and y6 around y4.
            case AutoShapeType.wave:
                c.Add("a1", "pin 0 adj1 20000");
                c.Add("a2", "pin -10000 adj2 10000");
                c.Add("y1", "*/ h a1 100000");
                c.Add("dy2", "*/ y1 10 3");
                c.Add("y2", "+- y1 0 dy2");
                c.Add("y3", "+- y1 dy2 0");
                c.Add("y4", "+- b 0 y1");
                c.Add("y5", "+- y4 0 dy2");
                c.Add("y6", "+- y4 dy2 0");
                c.Add("dx1", "*/ w a2 100000");
                // of2 is twice dx1. When of2 > 0, dx2 = 0 and dx5 = of2, so x2 stays at l while x5
                // = r - of2 and x6 = l + of2 move. When of2 < 0, dx2 = of2 and dx5 = 0, so x2 = l
                // - of2 lies right of l, x10 lies left of r, and x5 stays at r.
                c.Add("of2", "*/ w a2 50000");
                c.Add("x1", "abs dx1");
                c.Add("dx2", "?: of2 0 of2");
                c.Add("x2", "+- l 0 dx2");
                c.Add("dx5", "?: of2 of2 0");
                c.Add("x5", "+- r 0 dx5");
                // With l = 0, r = w = 1000 and a2 = -5000: dx1 = -50, of2 = -100, dx2 = -100, x2 =
                // 100, dx5 = 0 and x5 = 1000. Then dx3 = (dx2 + x5)/3 = 300, x3 = 400 and x4 =
                // 700.
                c.Add("dx3", "+/ dx2 x5 3");
                c.Add("x3", "+- x2 dx3 0");
                c.Add("x4", "+/ x3 x5 2");
                c.Add("x6", "+- l dx5 0");
                c.Add("x10", "+- r dx2 0");
                c.Add("x7", "+- x6 dx3 0");
                c.Add("x8", "+/ x7 x10 2");
                c.Add("x9", "+- r 0 x1");
                c.Add("xAdj", "+- hc dx1 0");
                c.Add("xAdj2", "+- hc 0 dx1");
                // The text box takes the inner of the two wave ends on each side, and it =
                // h*a1/50000 is twice the amplitude y1.
                c.Add("il", "max x2 x6");
                c.Add("ir", "min x5 x10");
                c.Add("it", "*/ h a1 50000");
                c.Add("ib", "+- b 0 it");
                break;
            // Double-wave guides follow the wave case, with a1 ≤ 12500 and the span split into
            // sixths and thirds.
            case AutoShapeType.doubleWave:
                c.Add("a1", "pin 0 adj1 12500");
                c.Add("a2", "pin -10000 adj2 10000");
                c.Add("y1", "*/ h a1 100000");
                c.Add("dy2", "*/ y1 10 3");
                c.Add("y2", "+- y1 0 dy2");
                c.Add("y3", "+- y1 dy2 0");
                c.Add("y4", "+- b 0 y1");
                c.Add("y5", "+- y4 0 dy2");
                c.Add("y6", "+- y4 dy2 0");
                c.Add("dx1", "*/ w a2 100000");
                c.Add("of2", "*/ w a2 50000");
                c.Add("x1", "abs dx1");
                c.Add("dx2", "?: of2 0 of2");
                c.Add("x2", "+- l 0 dx2");
                c.Add("dx8", "?: of2 of2 0");
                c.Add("x8", "+- r 0 dx8");
                // With l = 0, r = w = 1200 and a2 = 5000: dx2 = 0, x2 = 0, dx8 = 120, x8 = 1080,
                // dx3 = 180 and dx4 = 360. That gives x3 = 180, x4 = 360, x5 = 540, x6 = 720 and
                // x7 = 900.
                c.Add("dx3", "+/ dx2 x8 6");
                c.Add("x3", "+- x2 dx3 0");
                c.Add("dx4", "+/ dx2 x8 3");
                c.Add("x4", "+- x2 dx4 0");
                c.Add("x5", "+/ x2 x8 2");
                c.Add("x6", "+- x5 dx3 0");
                c.Add("x7", "+/ x6 x8 2");
                // The second set starts at x9 = l + dx8 and ends at x15 = r + dx2. In the example
                // x9 = 120, x10 = 300, x11 = 480, x12 = 660, x13 = 840, x14 = 1020 and x15 = 1200,
                // so il = 120 and ir = 1080.
                c.Add("x9", "+- l dx8 0");
                c.Add("x15", "+- r dx2 0");
                c.Add("x10", "+- x9 dx3 0");
                c.Add("x11", "+- x9 dx4 0");
                c.Add("x12", "+/ x9 x15 2");
                c.Add("x13", "+- x12 dx3 0");
                c.Add("x14", "+/ x13 x15 2");
                c.Add("x16", "+- r 0 x1");
                c.Add("xAdj", "+- hc dx1 0");
                c.Add("il", "max x2 x9");
                c.Add("ir", "min x8 x15");
                c.Add("it", "*/ h a1 50000");
                c.Add("ib", "+- b 0 it");
                break;
            // Callout tail guides: adj1 and adj2 are not pinned, so the tail point (xPos, yPos)
            // may lie anywhere, even outside the box. dxPos and dyPos are its offsets from the
            // centre as shares of w and h.
            case AutoShapeType.Psc_WedgeRectCallout:
                c.Add("dxPos", "*/ w adj1 100000");
                c.Add("dyPos", "*/ h adj2 100000");
                c.Add("xPos", "+- hc dxPos 0");
                c.Add("yPos", "+- vc dyPos 0");
                c.Add("dx", "+- xPos 0 hc");
                c.Add("dy", "+- yPos 0 vc");
                // dq rescales dxPos to the height, so dz = |dyPos| - |dq| is positive when the
                // point lies farther out vertically than horizontally, relative to the box
                // proportions.
                c.Add("dq", "*/ dxPos h w");
                c.Add("ady", "abs dyPos");
                c.Add("adq", "abs dq");
                c.Add("dz", "+- ady 0 adq");
                // xg1/xg2 and yg1/yg2 pick 7 and 10 twelfths when the offset is positive, else 2
                // and 5. So x1 lies right of centre for a positive dxPos and left of it otherwise.
                c.Add("xg1", "?: dxPos 7 2");
                c.Add("xg2", "?: dxPos 10 5");
                c.Add("x1", "*/ w xg1 12");
                c.Add("x2", "*/ w xg2 12");
                c.Add("yg1", "?: dyPos 7 2");
                c.Add("yg2", "?: dyPos 10 5");
                c.Add("y1", "*/ h yg1 12");
                c.Add("y2", "*/ h yg2 12");
                // Each side's coordinate is chosen in two steps: the sign of dxPos or dyPos picks
                // the edge or the tail point, then dz picks between that and a default. With w =
                // 120, h = 60, adj1 = -60000 and adj2 = 20000: dxPos = -72, dyPos = 12, xPos =
                // -12, yPos = 42 and dq = -36. So dz = 12 - 36 = -24, giving xl = t1 = -12 and yl
                // = t5 = 42.
                c.Add("t1", "?: dxPos l xPos");
                c.Add("xl", "?: dz l t1");
                c.Add("t2", "?: dyPos x1 xPos");
                c.Add("xt", "?: dz t2 x1");
                c.Add("t3", "?: dxPos xPos r");
                c.Add("xr", "?: dz r t3");
                c.Add("t4", "?: dyPos xPos x1");
                c.Add("xb", "?: dz t4 x1");
                // In the same example, x1 = 20 and y1 = 35. On the top side dz ≤ 0 keeps the
                // defaults, so xt = x1 and yt = t.
                c.Add("t5", "?: dxPos y1 yPos");
                c.Add("yl", "?: dz y1 t5");
                c.Add("t6", "?: dyPos t yPos");
                c.Add("yt", "?: dz t6 t");
                c.Add("t7", "?: dxPos yPos y1");
                c.Add("yr", "?: dz y1 t7");
                c.Add("t8", "?: dyPos yPos b");
                c.Add("yb", "?: dz t8 b");
                break;
            // Same tail guides as the previous case, plus a corner size u1 = ss*adj3/100000 where
            // adj3 is also unpinned.
            case AutoShapeType.Psc_WedgeRoundRectCallout:
                c.Add("dxPos", "*/ w adj1 100000");
                c.Add("dyPos", "*/ h adj2 100000");
                c.Add("xPos", "+- hc dxPos 0");
                c.Add("yPos", "+- vc dyPos 0");
                c.Add("dq", "*/ dxPos h w");
                c.Add("ady", "abs dyPos");
                c.Add("adq", "abs dq");
                c.Add("dz", "+- ady 0 adq");
                c.Add("xg1", "?: dxPos 7 2");
                c.Add("xg2", "?: dxPos 10 5");
                c.Add("x1", "*/ w xg1 12");
                c.Add("x2", "*/ w xg2 12");
                c.Add("yg1", "?: dyPos 7 2");
                c.Add("yg2", "?: dyPos 10 5");
                c.Add("y1", "*/ h yg1 12");
                c.Add("y2", "*/ h yg2 12");
                c.Add("t1", "?: dxPos l xPos");
                c.Add("xl", "?: dz l t1");
                c.Add("t2", "?: dyPos x1 xPos");
                c.Add("xt", "?: dz t2 x1");
                c.Add("t3", "?: dxPos xPos r");
                c.Add("xr", "?: dz r t3");
                c.Add("t4", "?: dyPos xPos x1");
                c.Add("xb", "?: dz t4 x1");
                c.Add("t5", "?: dxPos y1 yPos");
                c.Add("yl", "?: dz y1 t5");
                c.Add("t6", "?: dyPos t yPos");
                c.Add("yt", "?: dz t6 t");
                c.Add("t7", "?: dxPos yPos y1");
                c.Add("yr", "?: dz y1 t7");
                c.Add("t8", "?: dyPos yPos b");
                c.Add("yb", "?: dz t8 b");
                // u2 and v2 mirror u1 from r and b, and il is a fixed fraction of u1.
                c.Add("u1", "*/ ss adj3 100000");
                c.Add("u2", "+- r 0 u1");
                c.Add("v2", "+- b 0 u1");
                c.Add("il", "*/ u1 29289 100000");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 il");
                break;
            // Ellipse-callout guides: pang is the direction of the tail, and the two base points
            // sit 11 either side of it on the ellipse.
            case AutoShapeType.Psc_WedgeEllipseCallout:
                c.Add("dxPos", "*/ w adj1 100000");
                c.Add("dyPos", "*/ h adj2 100000");
                c.Add("xPos", "+- hc dxPos 0");
                c.Add("yPos", "+- vc dyPos 0");
                // sdx = dxPos*h and sdy = dyPos*w both reduce to w*h*adj/100000, so the angle of
                // (sdx, sdy) depends only on adj1 and adj2, not on the aspect ratio.
                c.Add("sdx", "*/ dxPos h 1");
                c.Add("sdy", "*/ dyPos w 1");
                c.Add("pang1", "at2 sdx sdy");
                c.Add("pang", "*/ pang1 180 " + Math.PI);
                // stAng = pang + 11 and enAng = pang - 11, and their points on the ellipse (wd2,
                // hd2) use plain cos/sin.
                c.Add("stAng", "+- pang 11 0");
                c.Add("enAng", "+- pang 0 11");
                c.Add("dx1", "cos wd2 stAng");
                c.Add("dy1", "sin hd2 stAng");
                c.Add("x1", "+- hc dx1 0");
                c.Add("y1", "+- vc dy1 0");
                c.Add("dx2", "cos wd2 enAng");
                c.Add("dy2", "sin hd2 enAng");
                c.Add("x2", "+- hc dx2 0");
                c.Add("y2", "+- vc dy2 0");
                // The actual angles of the two points are recomputed with at2 and scaled to
                // degrees.
                c.Add("stAng2", "at2 dx1 dy1");
                c.Add("stAng1", "*/ stAng2 180 " + Math.PI);
                c.Add("enAng2", "at2 dx2 dy2");
                c.Add("enAng1", "*/ enAng2 180 " + Math.PI);
                c.Add("swAng1", "+- enAng1 0 stAng1");
                c.Add("swAng2", "+- swAng1 360 0");
                // swAng is enAng1 - stAng1, with 360 added when it is not positive.
                c.Add("swAng", "?: swAng1 swAng1 swAng2");
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // Cloud-callout guides: from the unpinned tail point (xPos, yPos), the chain finds a
            // point on the ellipse. It then places points at set distances along the segment
            // between them.
            case AutoShapeType.Psc_CloudCallout:
                c.Add("dxPos", "*/ w adj1 100000");
                c.Add("dyPos", "*/ h adj2 100000");
                c.Add("xPos", "+- hc dxPos 0");
                c.Add("yPos", "+- vc dyPos 0");
                // ht and wt are hd2 and wd2 times the cosine and sine of the tail offset's angle.
                // Passing them through cat2/sat2 gives g2 and g3, a point on the ellipse with half
                // axes wd2 and hd2.
                c.Add("ht", "cat2 hd2 dxPos dyPos");
                c.Add("wt", "sat2 wd2 dxPos dyPos");
                c.Add("g2", "cat2 wd2 ht wt");
                c.Add("g3", "sat2 hd2 ht wt");
                c.Add("g4", "+- hc g2 0");
                c.Add("g5", "+- vc g3 0");
                // g6 and g7 run from the tail point to that ellipse point, and g8 is their length.
                c.Add("g6", "+- g4 0 xPos");
                c.Add("g7", "+- g5 0 yPos");
                c.Add("g8", "mod g6 g7 0");
                c.Add("g9", "*/ ss 6600 21600");
                // g10 = g8 - g9 is the distance left after a fixed share of ss, and g11 is a third
                // of it. g13 = g11 + g12 and g20 = g18 + 2*g11 are the two step lengths.
                c.Add("g10", "+- g8 0 g9");
                c.Add("g11", "*/ g10 1 3");
                c.Add("g12", "*/ ss 1800 21600");
                c.Add("g13", "+- g11 g12 0");
                // g14/g15 and g21/g22 multiply the unit direction (g6/g8, g7/g8) by those step
                // lengths, and g16/g17 and g23/g24 add the tail point.
                c.Add("g14", "*/ g13 g6 g8");
                c.Add("g15", "*/ g13 g7 g8");
                c.Add("g16", "+- g14 xPos 0");
                c.Add("g17", "+- g15 yPos 0");
                c.Add("g18", "*/ ss 4800 21600");
                c.Add("g19", "*/ g11 2 1");
                c.Add("g20", "+- g18 g19 0");
                c.Add("g21", "*/ g20 g6 g8");
                c.Add("g22", "*/ g20 g7 g8");
                c.Add("g23", "+- g21 xPos 0");
                c.Add("g24", "+- g22 yPos 0");
                c.Add("g25", "*/ ss 1200 21600");
                c.Add("g26", "*/ ss 600 21600");
                // x23 to x25 add small fixed shares of ss to three of the x positions.
                c.Add("x23", "+- xPos g26 0");
                c.Add("x24", "+- g16 g25 0");
                c.Add("x25", "+- g23 g12 0");
                // il to g30 are the same fixed fractions as in the cloud case.
                c.Add("il", "*/ w 2977 21600");
                c.Add("it", "*/ h 3262 21600");
                c.Add("ir", "*/ w 17087 21600");
                c.Add("ib", "*/ h 17337 21600");
                c.Add("g27", "*/ w 67 21600");
                c.Add("g28", "*/ h 21577 21600");
                c.Add("g29", "*/ w 21582 21600");
                c.Add("g30", "*/ h 1235 21600");
                // pang is the at2 angle of (dxPos, dyPos).
                c.Add("pang", "at2 dxPos dyPos");
                break;
            // Line-callout guides: each adjust pair becomes a y and an x as a share of h and w.
            // The values are not pinned, so negative values or values over 100000 place points
            // outside the box; with h = 200 and adj1 = 18750, y1 = 37.5.
            case AutoShapeType.callout1:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                break;
            // Same as callout1, with a third point from adj5 and adj6.
            case AutoShapeType.callout2:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                c.Add("y3", "*/ h adj5 100000");
                c.Add("x3", "*/ w adj6 100000");
                break;
            // Four points from adj1 to adj8, as the same unpinned shares.
            case AutoShapeType.callout3:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                c.Add("y3", "*/ h adj5 100000");
                c.Add("x3", "*/ w adj6 100000");
                c.Add("y4", "*/ h adj7 100000");
                c.Add("x4", "*/ w adj8 100000");
                break;
            // Same two points as callout1.
            case AutoShapeType.accentCallout1:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                break;
            // The same two points again, from adj1 to adj4.
            case AutoShapeType.borderCallout1:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                break;
            // Same three points as callout2.
            case AutoShapeType.borderCallout2:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                c.Add("y3", "*/ h adj5 100000");
                c.Add("x3", "*/ w adj6 100000");
                break;
            // Same four points as callout3.
            case AutoShapeType.borderCallout3:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                c.Add("y3", "*/ h adj5 100000");
                c.Add("x3", "*/ w adj6 100000");
                c.Add("y4", "*/ h adj7 100000");
                c.Add("x4", "*/ w adj8 100000");
                break;
            // Three points, as in callout2.
            case AutoShapeType.accentCallout2:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                c.Add("y3", "*/ h adj5 100000");
                c.Add("x3", "*/ w adj6 100000");
                break;
            // Four points, as in callout3.
            case AutoShapeType.accentCallout3:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                c.Add("y3", "*/ h adj5 100000");
                c.Add("x3", "*/ w adj6 100000");
                c.Add("y4", "*/ h adj7 100000");
                c.Add("x4", "*/ w adj8 100000");
                break;
            // Two points, as in callout1.
            case AutoShapeType.accentBorderCallout1:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                break;
            // Three points, as in callout2.
            case AutoShapeType.accentBorderCallout2:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                c.Add("y3", "*/ h adj5 100000");
                c.Add("x3", "*/ w adj6 100000");
                break;
            // Four points, as in callout3.
            case AutoShapeType.accentBorderCallout3:
                c.Add("y1", "*/ h adj1 100000");
                c.Add("x1", "*/ w adj2 100000");
                c.Add("y2", "*/ h adj3 100000");
                c.Add("x2", "*/ w adj4 100000");
                c.Add("y3", "*/ h adj5 100000");
                c.Add("x3", "*/ w adj6 100000");
                c.Add("y4", "*/ h adj7 100000");
                c.Add("x4", "*/ w adj8 100000");
                break;
            // Split-rectangle guides: a ≤ 100000 positions x2 and y2 as shares of w and h, and x1,
            // x3, y1 and y3 are midpoints on either side. With w = 200, h = 100 and a = 40000: x2
            // = 80, x1 = 40, x3 = 140, y2 = 40, y1 = 20 and y3 = 70.
            case AutoShapeType.Psc_SplitRectangle:
                c.Add("a", "pin 0 adj 100000");
                c.Add("x2", "*/ w a 100000");
                c.Add("x1", "*/ x2 1 2");
                c.Add("x3", "+/ x2 r 2");
                c.Add("y2", "*/ h a 100000");
                c.Add("y1", "*/ y2 1 2");
                c.Add("y3", "+/ y2 b 2");
                break;
            // Arc guides with angles pinned to [0, 360]. A non-positive sweep gets 360 added, so
            // equal angles give a sweep of 360. The text box is a fixed centred box rather than
            // the extent of the arc.
            case AutoShapeType.Psc_Arc:
                c.Add("stAng", "pin 0 adj1 360");
                c.Add("enAng", "pin 0 adj2 360");
                c.Add("sw1", "+- enAng 0 stAng");
                c.Add("sw2", "+- sw1 360 0");
                c.Add("swAng", "?: sw1 sw1 sw2");
                c.Add("wt1", "sin wd2 stAng");
                c.Add("ht1", "cos hd2 stAng");
                c.Add("dx1", "cat2 wd2 ht1 wt1");
                c.Add("dy1", "sat2 hd2 ht1 wt1");
                c.Add("x1", "+- hc dx1 0");
                c.Add("y1", "+- vc dy1 0");
                c.Add("wt2", "sin wd2 enAng");
                c.Add("ht2", "cos hd2 enAng");
                c.Add("dx2", "cat2 wd2 ht2 wt2");
                c.Add("dy2", "sat2 hd2 ht2 wt2");
                c.Add("x2", "+- hc dx2 0");
                c.Add("y2", "+- vc dy2 0");
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            // Decagon guides: only the vertical half size is scaled (shd2 by vf), and the x
            // offsets use wd2 directly. x1 to x4 and y1 to y4 are symmetric about hc and vc.
            case AutoShapeType.decagon:
                c.Add("shd2", "*/ hd2 vf 100000");
                c.Add("dx1", "cos wd2 36");
                c.Add("dx2", "cos wd2 72");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("dy1", "sin shd2 72");
                c.Add("dy2", "sin shd2 36");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc dy2 0");
                c.Add("y4", "+- vc dy1 0");
                break;
            // Heptagon guides: the half sizes and the centre are scaled by hf and vf, and the
            // offsets are fixed ratios over 100000. y1 lies above svc, y2 and y3 below it, and ib
            // mirrors y1 from b.
            case AutoShapeType.Psc_Heptagon:
                c.Add("swd2", "*/ wd2 hf 100000");
                c.Add("shd2", "*/ hd2 vf 100000");
                c.Add("svc", "*/ vc  vf 100000");
                c.Add("dx1", "*/ swd2 97493 100000");
                c.Add("dx2", "*/ swd2 78183 100000");
                c.Add("dx3", "*/ swd2 43388 100000");
                c.Add("dy1", "*/ shd2 62349 100000");
                c.Add("dy2", "*/ shd2 22252 100000");
                c.Add("dy3", "*/ shd2 90097 100000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc 0 dx3");
                c.Add("x4", "+- hc dx3 0");
                c.Add("x5", "+- hc dx2 0");
                c.Add("x6", "+- hc dx1 0");
                c.Add("y1", "+- svc 0 dy1");
                c.Add("y2", "+- svc dy2 0");
                c.Add("y3", "+- svc dy3 0");
                c.Add("ib", "+- b 0 y1");
                break;
            // Octagon guides use the same fixed fractions over 21600 for x and y, so a square box
            // gives matching x and y values.
            case AutoShapeType.Psc_Octagon:
                c.Add("x1", "*/ w 2894 21600");
                c.Add("x2", "*/ w 7906 21600");
                c.Add("x3", "*/ w 13694 21600");
                c.Add("x4", "*/ w 18706 21600");
                c.Add("y1", "*/ h 2894 21600");
                c.Add("y2", "*/ h 7906 21600");
                c.Add("y3", "*/ h 13694 21600");
                c.Add("y4", "*/ h 18706 21600");
                break;
            // Six-point star: swd2 scales the half width by hf, but ihd2 uses the unscaled hd2.
            // The inner x offsets are iwd2 and half of it, and sy1 and sy2 sit sdy1 from vc.
            case AutoShapeType.star6:
                c.Add("a", "pin 0 adj 50000");
                c.Add("swd2", "*/ wd2 hf 100000");
                c.Add("dx1", "cos swd2 30");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc dx1 0");
                // y2 sits a quarter of the height below vc, using the built-in hd4.
                c.Add("y2", "+- vc hd4 0");
                c.Add("iwd2", "*/ swd2 a 50000");
                c.Add("ihd2", "*/ hd2 a 50000");
                c.Add("sdx2", "*/ iwd2 1 2");
                c.Add("sx1", "+- hc 0 iwd2");
                c.Add("sx2", "+- hc 0 sdx2");
                c.Add("sx3", "+- hc sdx2 0");
                c.Add("sx4", "+- hc iwd2 0");
                c.Add("sdy1", "sin ihd2 60");
                c.Add("sy1", "+- vc 0 sdy1");
                c.Add("sy2", "+- vc sdy1 0");
                c.Add("yAdj", "+- vc 0 ihd2");
                break;
            // Seven-point star: the outer points reuse the heptagon ratios. The inner ones apply
            // the same ratios to iwd2 and ihd2, which are swd2 and shd2 times a/50000.
            case AutoShapeType.star7:
                c.Add("a", "pin 0 adj 50000");
                c.Add("swd2", "*/ wd2 hf 100000");
                c.Add("shd2", "*/ hd2 vf 100000");
                c.Add("svc", "*/ vc  vf 100000");
                c.Add("dx1", "*/ swd2 97493 100000");
                c.Add("dx2", "*/ swd2 78183 100000");
                c.Add("dx3", "*/ swd2 43388 100000");
                c.Add("dy1", "*/ shd2 62349 100000");
                c.Add("dy2", "*/ shd2 22252 100000");
                c.Add("dy3", "*/ shd2 90097 100000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc 0 dx3");
                c.Add("x4", "+- hc dx3 0");
                c.Add("x5", "+- hc dx2 0");
                c.Add("x6", "+- hc dx1 0");
                c.Add("y1", "+- svc 0 dy1");
                c.Add("y2", "+- svc dy2 0");
                c.Add("y3", "+- svc dy3 0");
                c.Add("iwd2", "*/ swd2 a 50000");
                c.Add("ihd2", "*/ shd2 a 50000");
                c.Add("sdx1", "*/ iwd2 97493 100000");
                c.Add("sdx2", "*/ iwd2 78183 100000");
                c.Add("sdx3", "*/ iwd2 43388 100000");
                c.Add("sx1", "+- hc 0 sdx1");
                c.Add("sx2", "+- hc 0 sdx2");
                c.Add("sx3", "+- hc 0 sdx3");
                c.Add("sx4", "+- hc sdx3 0");
                c.Add("sx5", "+- hc sdx2 0");
                c.Add("sx6", "+- hc sdx1 0");
                c.Add("sdy1", "*/ ihd2 90097 100000");
                c.Add("sdy2", "*/ ihd2 22252 100000");
                c.Add("sdy3", "*/ ihd2 62349 100000");
                c.Add("sy1", "+- svc 0 sdy1");
                c.Add("sy2", "+- svc 0 sdy2");
                c.Add("sy3", "+- svc sdy3 0");
                c.Add("sy4", "+- svc ihd2 0");
                c.Add("yAdj", "+- svc 0 ihd2");
                break;
            // Ten-point star: outer offsets are ratios of swd2 and of the unscaled hd2. In the
            // inner ring, sx1 and sx6 use iwd2 in full and the rest use ratios of it.
            case AutoShapeType.star10:
                c.Add("a", "pin 0 adj 50000");
                c.Add("swd2", "*/ wd2 hf 100000");
                c.Add("dx1", "*/ swd2 95106 100000");
                c.Add("dx2", "*/ swd2 58779 100000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("dy1", "*/ hd2 80902 100000");
                c.Add("dy2", "*/ hd2 30902 100000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc dy2 0");
                c.Add("y4", "+- vc dy1 0");
                c.Add("iwd2", "*/ swd2 a 50000");
                c.Add("ihd2", "*/ hd2 a 50000");
                c.Add("sdx1", "*/ iwd2 80902 100000");
                c.Add("sdx2", "*/ iwd2 30902 100000");
                c.Add("sdy1", "*/ ihd2 95106 100000");
                c.Add("sdy2", "*/ ihd2 58779 100000");
                c.Add("sx1", "+- hc 0 iwd2");
                c.Add("sx2", "+- hc 0 sdx1");
                c.Add("sx3", "+- hc 0 sdx2");
                c.Add("sx4", "+- hc sdx2 0");
                c.Add("sx5", "+- hc sdx1 0");
                c.Add("sx6", "+- hc iwd2 0");
                c.Add("sy1", "+- vc 0 sdy1");
                c.Add("sy2", "+- vc 0 sdy2");
                c.Add("sy3", "+- vc sdy2 0");
                c.Add("sy4", "+- vc sdy1 0");
                c.Add("yAdj", "+- vc 0 ihd2");
                break;
            case AutoShapeType.star12:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dx1", "cos wd2 30");
                c.Add("dy1", "sin hd2 60");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x3", "*/ w 3 4");
                c.Add("x4", "+- hc dx1 0");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y3", "*/ h 3 4");
                c.Add("y4", "+- vc dy1 0");
                c.Add("iwd2", "*/ wd2 a 50000");
                c.Add("ihd2", "*/ hd2 a 50000");
                c.Add("sdx1", "cos iwd2 15");
                c.Add("sdx2", "cos iwd2 45");
                c.Add("sdx3", "cos iwd2 75");
                c.Add("sdy1", "sin ihd2 75");
                c.Add("sdy2", "sin ihd2 45");
                c.Add("sdy3", "sin ihd2 15");
                c.Add("sx1", "+- hc 0 sdx1");
                c.Add("sx2", "+- hc 0 sdx2");
                c.Add("sx3", "+- hc 0 sdx3");
                c.Add("sx4", "+- hc sdx3 0");
                c.Add("sx5", "+- hc sdx2 0");
                c.Add("sx6", "+- hc sdx1 0");
                c.Add("sy1", "+- vc 0 sdy1");
                c.Add("sy2", "+- vc 0 sdy2");
                c.Add("sy3", "+- vc 0 sdy3");
                c.Add("sy4", "+- vc sdy3 0");
                c.Add("sy5", "+- vc sdy2 0");
                c.Add("sy6", "+- vc sdy1 0");
                c.Add("yAdj", "+- vc 0 ihd2");
                break;
            case AutoShapeType.round1Rect:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dx1", "*/ ss a 100000");
                c.Add("x1", "+- r 0 dx1");
                c.Add("idx", "*/ dx1 29289 100000");
                c.Add("ir", "+- r 0 idx");
                break;
            case AutoShapeType.Psc_Round2SameRect:
                c.Add("a1", "pin 0 adj1 50000");
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("tx1", "*/ ss a1 100000");
                c.Add("tx2", "+- r 0 tx1");
                c.Add("bx1", "*/ ss a2 100000");
                c.Add("bx2", "+- r 0 bx1");
                c.Add("by1", "+- b 0 bx1");
                c.Add("d", "+- tx1 0 bx1");
                c.Add("tdx", "*/ tx1 29289 100000");
                c.Add("bdx", "*/ bx1 29289 100000");
                c.Add("il", "?: d tdx bdx");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 bdx");
                break;
            case AutoShapeType.round2DiagRect:
                c.Add("a1", "pin 0 adj1 50000");
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("x1", "*/ ss a1 100000");
                c.Add("y1", "+- b 0 x1");
                c.Add("a", "*/ ss a2 100000");
                c.Add("x2", "+- r 0 a");
                c.Add("y2", "+- b 0 a");
                c.Add("dx1", "*/ x1 29289 100000");
                c.Add("dx2", "*/ a 29289 100000");
                c.Add("d", "+- dx1 0 dx2");
                c.Add("dx", "?: d dx1 dx2");
                c.Add("ir", "+- r 0 dx");
                c.Add("ib", "+- b 0 dx");
                break;
            case AutoShapeType.snipRoundRect:
                c.Add("a1", "pin 0 adj1 50000");
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("x1", "*/ ss a1 100000");
                c.Add("dx2", "*/ ss a2 100000");
                c.Add("x2", "+- r 0 dx2");
                c.Add("il", "*/ x1 29289 100000");
                c.Add("ir", "+/ x2 r 2");
                break;
            case AutoShapeType.snip1Rect:
                c.Add("a", "pin 0 adj 50000");
                c.Add("dx1", "*/ ss a 100000");
                c.Add("x1", "+- r 0 dx1");
                c.Add("it", "*/ dx1 1 2");
                c.Add("ir", "+/ x1 r 2");
                break;
            case AutoShapeType.Psc_Snip2SameRect:
                c.Add("a1", "pin 0 adj1 50000");
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("tx1", "*/ ss a1 100000");
                c.Add("tx2", "+- r 0 tx1");
                c.Add("bx1", "*/ ss a2 100000");
                c.Add("bx2", "+- r 0 bx1");
                c.Add("by1", "+- b 0 bx1");
                c.Add("d", "+- tx1 0 bx1");
                c.Add("dx", "?: d tx1 bx1");
                c.Add("il", "*/ dx 1 2");
                c.Add("ir", "+- r 0 il");
                c.Add("it", "*/ tx1 1 2");
                c.Add("ib", "+/ by1 b 2");
                break;
            case AutoShapeType.snip2DiagRect:
                c.Add("a1", "pin 0 adj1 50000");
                c.Add("a2", "pin 0 adj2 50000");
                c.Add("lx1", "*/ ss a1 100000");
                c.Add("lx2", "+- r 0 lx1");
                c.Add("ly1", "+- b 0 lx1");
                c.Add("rx1", "*/ ss a2 100000");
                c.Add("rx2", "+- r 0 rx1");
                c.Add("ry1", "+- b 0 rx1");
                c.Add("d", "+- lx1 0 rx1");
                c.Add("dx", "?: d lx1 rx1");
                c.Add("il", "*/ dx 1 2");
                c.Add("ir", "+- r 0 il");
                c.Add("ib", "+- b 0 il");
                break;
            case AutoShapeType.Psc_Plaque:
                c.Add("a1", "pin 0 adj1 50000");
                c.Add("x1", "*/ ss a1 100000");
                c.Add("x4", "+- r 0 x1");
                c.Add("y4", "+- b 0 x1");
                break;
            case AutoShapeType.halfFrame:
                c.Add("maxAdj2", "*/ 100000 w ss");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("x1", "*/ ss a2 100000");
                c.Add("g1", "*/ h x1 w");
                c.Add("g2", "+- h 0 g1");
                c.Add("maxAdj1", "*/ 100000 g2 ss");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("y1", "*/ ss a1 100000");
                c.Add("dx2", "*/ y1 w h");
                c.Add("x2", "+- r 0 dx2");
                c.Add("dy2", "*/ x1 h w");
                c.Add("y2", "+- b 0 dy2");
                c.Add("cx1", "*/ x1 1 2");
                c.Add("cy1", "+/ y2 b 2");
                c.Add("cx2", "+/ x2 r 2");
                c.Add("cy2", "*/ y1 1 2");
                break;
            case AutoShapeType.teardrop:
                c.Add("a", "pin 0 adj 200000");
                c.Add("r2", "sqrt 2");
                c.Add("tw", "*/ wd2 r2 1");
                c.Add("th", "*/ hd2 r2 1");
                c.Add("sw", "*/ tw a 100000");
                c.Add("sh", "*/ th a 100000");
                c.Add("dx1", "cos sw 45");
                c.Add("dy1", "sin sh 45");
                c.Add("x1", "+- hc dx1 0");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("x2", "+/ hc x1 2");
                c.Add("y2", "+/ vc y1 2");
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            case AutoShapeType.chord:
                c.Add("stAng", "pin 0 adj1 360");
                c.Add("enAng", "pin 0 adj2 360");
                c.Add("sw1", "+- enAng 0 stAng");
                c.Add("sw2", "+- sw1 360 0");
                c.Add("swAng", "?: sw1 sw1 sw2");
                c.Add("wt1", "sin wd2 stAng");
                c.Add("ht1", "cos hd2 stAng");
                c.Add("dx1", "cat2 wd2 ht1 wt1");
                c.Add("dy1", "sat2 hd2 ht1 wt1");
                c.Add("wt2", "sin wd2 enAng");
                c.Add("ht2", "cos hd2 enAng");
                c.Add("dx2", "cat2 wd2 ht2 wt2");
                c.Add("dy2", "sat2 hd2 ht2 wt2");
                c.Add("x1", "+- hc dx1 0");
                c.Add("y1", "+- vc dy1 0");
                c.Add("x2", "+- hc dx2 0");
                c.Add("y2", "+- vc dy2 0");
                c.Add("x3", "+/ x1 x2 2");
                c.Add("y3", "+/ y1 y2 2");
                c.Add("midAng0", "*/ swAng 1 2");
                c.Add("midAng", "+- stAng midAng0 cd2");
                c.Add("idx", "cos wd2 45");
                c.Add("idy", "sin hd2 45");
                c.Add("il", "+- hc 0 idx");
                c.Add("ir", "+- hc idx 0");
                c.Add("it", "+- vc 0 idy");
                c.Add("ib", "+- vc idy 0");
                break;
            case AutoShapeType.corner:
                c.Add("maxAdj1", "*/ 100000 h ss");
                c.Add("maxAdj2", "*/ 100000 w ss");
                c.Add("a1", "pin 0 adj1 maxAdj1");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("x1", "*/ ss a2 100000");
                c.Add("dy1", "*/ ss a1 100000");
                c.Add("y1", "+- b 0 dy1");
                c.Add("cx1", "*/ x1 1 2");
                c.Add("cy1", "+/ y1 b 2");
                c.Add("d", "+- w 0 h");
                c.Add("it", "?: d y1 t");
                c.Add("ir", "?: d r x1");
                break;
            case AutoShapeType.mathPlus:
                c.Add("a1", "pin 0 adj1 73490");
                c.Add("dx1", "*/ w 73490 200000");
                c.Add("dy1", "*/ h 73490 200000");
                c.Add("dx2", "*/ ss a1 200000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc 0 dx2");
                c.Add("x3", "+- hc dx2 0");
                c.Add("x4", "+- hc dx1 0");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc 0 dx2");
                c.Add("y3", "+- vc dx2 0");
                c.Add("y4", "+- vc dy1 0");
                break;
            case AutoShapeType.mathMinus:
                c.Add("a1", "pin 0 adj1 100000");
                c.Add("dy1", "*/ h a1 200000");
                c.Add("dx1", "*/ w 73490 200000");
                c.Add("y1", "+- vc 0 dy1");
                c.Add("y2", "+- vc dy1 0");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc dx1 0");
                break;
            case AutoShapeType.mathMultiply:
                c.Add("a1", "pin 0 adj1 51965");
                c.Add("th", "*/ ss a1 100000");
                c.Add("a0", "at2 w h");
                c.Add("a", "*/ a0 180 " + Math.PI);
                c.Add("sa", "sin 1 a");
                c.Add("ca", "cos 1 a");
                c.Add("ta", "tan 1 a");
                c.Add("dl", "mod w h 0");
                c.Add("rw", "*/ dl 51965 100000");
                c.Add("lM", "+- dl 0 rw");
                c.Add("xM", "*/ ca lM 2");
                c.Add("yM", "*/ sa lM 2");
                c.Add("dxAM", "*/ sa th 2");
                c.Add("dyAM", "*/ ca th 2");
                c.Add("xA", "+- xM 0 dxAM");
                c.Add("yA", "+- yM dyAM 0");
                c.Add("xB", "+- xM dxAM 0");
                c.Add("yB", "+- yM 0 dyAM");
                c.Add("xBC", "+- hc 0 xB");
                c.Add("yBC", "*/ xBC ta 1");
                c.Add("yC", "+- yBC yB 0");
                c.Add("xD", "+- r 0 xB");
                c.Add("xE", "+- r 0 xA");
                c.Add("yFE", "+- vc 0 yA");
                c.Add("xFE", "*/ yFE 1 ta");
                c.Add("xF", "+- xE 0 xFE");
                c.Add("xL", "+- xA xFE 0");
                c.Add("yG", "+- b 0 yA");
                c.Add("yH", "+- b 0 yB");
                c.Add("yI", "+- b 0 yC");
                c.Add("xC2", "+- r 0 xM");
                c.Add("yC3", "+- b 0 yM");
                break;
            case AutoShapeType.mathDivide:
                c.Add("a1", "pin 1000 adj1 36745");
                c.Add("ma1", "+- 0 0 a1");
                c.Add("ma3h", "+/ 73490 ma1 4");
                c.Add("ma3w", "*/ 36745 w h");
                c.Add("maxAdj3", "min ma3h ma3w");
                c.Add("a3", "pin 1000 adj3 maxAdj3");
                c.Add("m4a3", "*/ -4 a3 1");
                c.Add("maxAdj2", "+- 73490 m4a3 a1");
                c.Add("a2", "pin 0 adj2 maxAdj2");
                c.Add("dy1", "*/ h a1 200000");
                c.Add("yg", "*/ h a2 100000");
                c.Add("rad", "*/ h a3 100000");
                c.Add("dx1", "*/ w 73490 200000");
                c.Add("y3", "+- vc 0 dy1");
                c.Add("y4", "+- vc dy1 0");
                c.Add("a", "+- yg rad 0");
                c.Add("y2", "+- y3 0 a");
                c.Add("y1", "+- y2 0 rad");
                c.Add("y5", "+- b 0 y1");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x3", "+- hc dx1 0");
                c.Add("x2", "+- hc 0 rad");
                break;
            case AutoShapeType.mathEqual:
                c.Add("a1", "pin 0 adj1 36745");
                c.Add("2a1", "*/ a1 2 1");
                c.Add("mAdj2", "+- 100000 0 2a1");
                c.Add("a2", "pin 0 adj2 mAdj2");
                c.Add("dy1", "*/ h a1 100000");
                c.Add("dy2", "*/ h a2 200000");
                c.Add("dx1", "*/ w 73490 200000");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc dy2 0");
                c.Add("y1", "+- y2 0 dy1");
                c.Add("y4", "+- y3 dy1 0");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x2", "+- hc dx1 0");
                c.Add("yC1", "+/ y1 y2 2");
                c.Add("yC2", "+/ y3 y4 2");
                break;
            case AutoShapeType.mathNotEqual:
                c.Add("a1", "pin 0 adj1 50000");
                c.Add("crAng", "pin 4200000 adj2 6600000");
                c.Add("2a1", "*/ a1 2 1");
                c.Add("maxAdj3", "+- 100000 0 2a1");
                c.Add("a3", "pin 0 adj3 maxAdj3");
                c.Add("dy1", "*/ h a1 100000");
                c.Add("dy2", "*/ h a3 200000");
                c.Add("dx1", "*/ w 73490 200000");
                c.Add("x1", "+- hc 0 dx1");
                c.Add("x8", "+- hc dx1 0");
                c.Add("y2", "+- vc 0 dy2");
                c.Add("y3", "+- vc dy2 0");
                c.Add("y1", "+- y2 0 dy1");
                c.Add("y4", "+- y3 dy1 0");
                c.Add("cadj2", "+- crAng 0 cd4");
                c.Add("xadj2", "tan hd2 cadj2");
                c.Add("len", "mod xadj2 hd2 0");
                c.Add("bhw", "*/ len dy1 hd2");
                c.Add("bhw2", "*/ bhw 1 2");
                c.Add("x7", "+- hc xadj2 bhw2");
                c.Add("dx67", "*/ xadj2 y1 hd2");
                c.Add("x6", "+- x7 0 dx67");
                c.Add("dx57", "*/ xadj2 y2 hd2");
                c.Add("x5", "+- x7 0 dx57");
                c.Add("dx47", "*/ xadj2 y3 hd2");
                c.Add("x4", "+- x7 0 dx47");
                c.Add("dx37", "*/ xadj2 y4 hd2");
                c.Add("x3", "+- x7 0 dx37");
                c.Add("dx27", "*/ xadj2 2 1");
                c.Add("x2", "+- x7 0 dx27");
                c.Add("rx7", "+- x7 bhw 0");
                c.Add("rx6", "+- x6 bhw 0");
                c.Add("rx5", "+- x5 bhw 0");
                c.Add("rx4", "+- x4 bhw 0");
                c.Add("rx3", "+- x3 bhw 0");
                c.Add("rx2", "+- x2 bhw 0");
                c.Add("dx7", "*/ dy1 hd2 len");
                c.Add("rxt", "+- x7 dx7 0");
                c.Add("lxt", "+- rx7 0 dx7");
                c.Add("rx", "?: cadj2 rxt rx7");
                c.Add("lx", "?: cadj2 x7 lxt");
                c.Add("dy3", "*/ dy1 xadj2 len");
                c.Add("dy4", "+- 0 0 dy3");
                c.Add("ry", "?: cadj2 dy3 t");
                c.Add("ly", "?: cadj2 t dy4");
                c.Add("dlx", "+- w 0 rx");
                c.Add("drx", "+- w 0 lx");
                c.Add("dly", "+- h 0 ry");
                c.Add("dry", "+- h 0 ly");
                c.Add("xC1", "+/ rx lx 2");
                c.Add("xC2", "+/ drx dlx 2");
                c.Add("yC1", "+/ ry ly 2");
                c.Add("yC2", "+/ y1 y2 2");
                c.Add("yC3", "+/ y3 y4 2");
                c.Add("yC4", "+/ dry dly 2");
                break;
            case AutoShapeType.cloud:
                c.Add("il", "*/ w 2977 21600");
                c.Add("it", "*/ h 3262 21600");
                c.Add("ir", "*/ w 17087 21600");
                c.Add("ib", "*/ h 17337 21600");
                c.Add("g27", "*/ w 67 21600");
                c.Add("g28", "*/ h 21577 21600");
                c.Add("g29", "*/ w 21582 21600");
                c.Add("g30", "*/ h 1235 21600");
                break;
            case AutoShapeType.Psc_Callout90:
                c.Add("x1", "*/ w adj1 100000");
                break;
            case AutoShapeType.Psc_Callout90Double:
                c.Add("x2", "*/ w adj1 100000");
                c.Add("x1", "+/ l x2 2");
                c.Add("x3", "+/ r x2 2");
                c.Add("y3", "*/ h 3 4");
                break;
        }

        return c;
    }
}
