/*
 * Algorithm factory giving c_ch and c_bi objects by algorithm name, several name lists, and
 * c_5fafbec2, which returns a bool and passes DiffieHellmanParameters for a key size out.
 */
using ComponentPro.Security.Cryptography;

internal interface c_cn
{
    c_ch c_f50ffce6(string algorithm);
    
    c_bi c_93c756d2(string algorithm);
    
    string[] c_e51aaf36();
    
    string[] c_f3111a38();
    
    string[] c_f3111a35();
    
    string[] c_f3111a36();
    
    string[] c_f3111a3b();
    
    c_ix c_4e4a77e0(string algorithm, bool flag);
    
    int[] c_51f2aa72();
    
    bool c_5fafbec2(int keySize, out DiffieHellmanParameters parameters);
}
