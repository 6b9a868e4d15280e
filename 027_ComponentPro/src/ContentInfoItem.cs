/*
 * Models a content-info pair of a content type identifier and its content, for both reading and
 * writing. Built with only a flag, it reads the type and then asks the overridable CreateContent
 * for the object to fill, or skips the content if told to ignore it. Built with content and an
 * expected type, it checks that the decoded type matches. c_ZBB fails if no content element was
 * seen.
 */
using System;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

internal class ContentInfoItem:c_ZK
{
    private readonly c_PN contentType;
    private c_ZK content;
    private readonly Boolean ignoreContent;
    private readonly c_SP expectedContentType;
    private Boolean contentFound;

    public c_SP ContentType {
        get {
            return contentType.c_YNC;
        }
    }

    internal ContentInfoItem(Boolean ignoreContent) {
        this.ignoreContent=ignoreContent;
        contentType=new c_PN();
    }

    internal ContentInfoItem(c_ZK content,c_SP expectedContentType) {
        contentType=new c_PN(expectedContentType);
        this.expectedContentType=expectedContentType;
        this.content=content;
    }

    protected virtual c_ZK CreateContent() {
        return null;
    }

    #region CRYPTO編碼代碼

    void c_ZK.c_P8C(c_YK tag,Boolean constructed,Int32 index) {
        c_CM.c_JOD(c_YK.L,tag,constructed);
    }

    c_ZK c_ZK.c_ALD(c_YK tag,Boolean constructed,Int32 index) {
        switch(index) {
            case 0:
                // Index 0 is the type, filled into the object created by the constructor.
                return contentType;
            case 65536:
                contentFound=true;
                if(expectedContentType==null) {
                    if(ignoreContent) {
                        return null;
                    }
                    content=CreateContent();
                }
                else {
                    // The type arrives at index 0 before the content, so it can be compared here,
                    // and a mismatch rejects the input.
                    if(expectedContentType.c_ZNC!=contentType.c_YNC.c_ZNC) {
                        throw new CryptographicException("Unexpected content type.");
                    }
                }
                return new c_VK(content,0);
        }
        return null;
    }

    void c_ZK.c_BLD(Byte[] data,Int32 offset,Int32 count) {
    }

    void c_ZK.c_ZBB() {
        if(!contentFound) {
            throw new CryptographicException("Content was not found.");
        }
    }

    void c_ZK.c_EOC(c_FM writer) {
        writer.c_KOD(new c_ZK[] { contentType,new c_VK(content,0) });
    }

    #endregion
}
