/*
 * Turns an encoded distinguished name into text. Format decodes the bytes into relative names,
 * FormatRdn joins each one's attributes with " + ", and FormatAttribute writes every attribute as
 * name=value. Values appear as text, quoted when they contain a comma, double quote or backslash,
 * or as '#' plus hex when no text form is available.
 */
using System;
using System.Text;
internal class DistinguishedNameFormatter {
    private const string OidPrefix = "OID.";
    private const string TypeValueSeparator = "=";
    private const string RdnSeparator = ", ";
    private const string MultiValueSeparator = " + ";
    public static string Format(byte[] encoded) {
        // Null or empty input yields an empty string rather than an error.
        if (encoded == null || encoded.Length == 0) {
            return string.Empty;
        }
        c_RL rdns = new c_RL();
        c_CM.c_QWC((c_ZK)rdns, encoded);
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        bool first = true;
        // Relative names are emitted last to first, so stored A, B, C becomes "C, B, A".
        for (int i = rdns.Count - 1; i >= 0; i--) {
            if (first) {
                first = false;
            } else {
                builder.Append(RdnSeparator);
            }
            builder.Append(FormatRdn(rdns[i]));
        }
        return builder.ToString();
    }
    private static string FormatRdn(c_SL rdn) {
        // A relative name with no attributes is rejected with c_NK instead of producing an empty
        // segment.
        if (rdn.Count == 0) {
            throw new c_NK("Distinguished name in binary format is not correct. Missing 'Attribute Type and Value' part in Relative Distinguished Name.");
        }
        string separator = MultiValueSeparator;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        bool first = true;
        for (int i = 0; i < rdn.Count; i++) {
            if (first) {
                first = false;
            } else {
                builder.Append(separator);
            }
            builder.Append(FormatAttribute(rdn[i]));
        }
        return builder.ToString();
    }
    private static string FormatAttribute(c_TL attribute) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        c_RK oid = c_RK.c_TVD(attribute.c_ZKB.c_ZNC);
        builder.Append(oid.c_QHD);
        builder.Append("=");
        // Names containing "OID." in any case get the hex form, as do values whose decoded text is
        // null.
        if (oid.c_QHD.IndexOf(OidPrefix, StringComparison.OrdinalIgnoreCase) >= 0) {
            AppendHex(attribute, builder);
        }
        else {
            string text = c_JM.c_AMB(attribute.c_ZNC).c_UUD;
            if (text == null) {
                AppendHex(attribute, builder);
            } else {
                builder.Append(QuoteIfNeeded(text));
            }
        }
        return builder.ToString();
    }
    private static void AppendHex(c_TL attribute, System.Text.StringBuilder builder) {
        builder.Append('#');
        // BitConverter gives uppercase pairs joined by dashes; removing the dashes turns bytes
        // 0x0C, 0x02 into "#0C02".
        builder.Append(BitConverter.ToString(attribute.c_ZNC).Replace("-", ""));
    }
    private static string QuoteIfNeeded(string value) {
        bool needsQuotes = false;
        // Every character is scanned and any comma, double quote or backslash sets the flag, so
        // a,b comes back wrapped in double quotes while an empty string returns unchanged.
        for (int i = 0; i < value.Length; i++) {
            char ch = value[i];
            switch (ch) {
                case '"': break;
                case ',': break;
                default:
                    if (ch != '\\') {
                        continue;
                    }
                    break;
            }
            needsQuotes = true;
        }
        if (needsQuotes) {
            return "\"" + value + "\"";
        }
        return value;
    }
}
