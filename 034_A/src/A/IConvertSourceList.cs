using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// File clip info list
  /// </summary>
  [Guid("45FEA0D7-D96A-4F05-BF6E-C7298DCA262D")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IConvertSourceList {
    #region Methods
    /// <summary>
    /// Creates a new item, initializes and adds it to the collection
    /// </summary>
    IConvertSource I(string caption, DecodeModel stream, double duration);

    /// <summary>Creates a new item, initializes and adds it to the collection.
    /// Use this to specify input files in different formats.</summary>
    IConvertSource I(string caption, IEngineFileProvider asset, DecodeModel stream, double duration);
    /// <summary>
    /// Removes the item at the given index.
    /// </summary>
    void Z(int index);
    /// <summary>
    /// Takes no arguments and returns nothing.
    /// </summary>
    void AB();
    #endregion

    #region Properties
    /// <summary>
    /// Number of items in the list
    /// </summary>
    int BB { get; }

    /// <summary>
    /// COM sees the indexer under this name; renaming it changes the contract.
    /// </summary>
    [IndexerName("CB")]
    IConvertSource this[int index] { get; }
    #endregion
  }
  #endregion
}
