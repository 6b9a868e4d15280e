using ComponentPro.Word.Silverlight;
using System;
/// <summary>
/// Bundles the table header, data, table list and PLCF that belong to one table load.
/// </summary>
[System.CLSCompliantAttribute(false)]
internal class TableLoadData
{
    private Fib _header;
    private c_FDB _data;
    private DocTextStream _tables;
    private c_MAB _plcf;
    /// <summary>
    /// Construtor default da classe.
    /// </summary>
    /// <param name="document">O documento atual (ou outro, onde a tabela será carregada).</param>
    internal TableLoadData(WordBinaryFile document)
    {
        _header = new Fib();
        _data = new c_FDB(_header);
        _tables = new DocTextStream(_header, _data);
        // The PLCF is tied to the document passed here, which may differ from the one being built.
        _plcf = new c_MAB(document.c_ZCG);
    }
    /// <summary>
    /// Obtém o header da tabela atual.
    /// </summary>
    internal Fib FileInfo
    {
        get
        {
            return _header;
        }
    }
    /// <summary>
    /// Obtém os dados da tabela atual.
    /// </summary>
    internal c_FDB c_VGX
    {
        get
        {
            return _data;
        }
    }
    /// <summary>
    /// Obtém a lista de tabelas da tabela atual.
    /// </summary>
    internal DocTextStream Tables
    {
        get
        {
            return _tables;
        }
    }
    /// <summary>
    /// Obtém o PLCF da tabela atual.
    /// </summary>
    internal c_MAB Plcf
    {
        get
        {
            return _plcf;
        }
    }
    /// <summary>
    /// Cria um PCLF do tipo c_LAB a partir de uma stream de um documento.
    /// </summary>
    /// <param name="document">O documento atual (ou outro, onde a tabela será carregada).</param>
    /// <param name="length">O tamanho a ser lido.</param>
    internal c_LAB c_HEX(WordBinaryFile document, int length)
    {
        return new c_LAB(document.c_ZCG, length);
    }
    /// <summary>
    /// Limpa os objetos e coleções na memória.
    /// </summary>
    internal void c_ZNB()
    {
        // Data is cleared before its reference is dropped; the object is unusable after this call.
        _data.c_ZNB();
        _data = null;
        _header = null;
        _tables = null;
        _plcf = null;
    }
}
