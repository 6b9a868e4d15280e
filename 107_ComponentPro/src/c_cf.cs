/*
 * Given a c_cm connection it yields a c_cg; c_3abd82e1 returns a c_cn.
 */
using ComponentPro.Security.Cryptography;

internal interface c_cf
{
    c_cg c_3bce2c74(c_cm connection);
    c_cn c_3abd82e1();
}
