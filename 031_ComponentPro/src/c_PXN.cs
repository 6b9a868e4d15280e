/*
 * Cancelable argument holder whose fields c_KZN fills in one call and c_NZN returns to defaults,
 * so a single instance can be refilled.
 */
using System;
using System.ComponentModel;



internal class c_PXN : CancelEventArgs
{

	public bool c_F7N;

	public bool c_E7N;

	public string c_JUA;

	public c_FZN c_UYO;

	public c_HZN c_D7N;

	public System.Guid c_DA;

	public c_GZN c_DR;

	public c_PXN()
	{
	}

	/// <summary>
	/// Clears Cancel and c_F7N, which has no parameter of its own, before storing the rest.
	/// </summary>
	public void c_KZN(string c_H8G, c_FZN c_TB, c_HZN c_VYO, System.Guid c_WYO, c_GZN c_XYO, bool c_YYO)
	{
		this.Cancel = false;
		c_F7N = false;
		c_JUA = c_H8G;
		c_UYO = c_TB;
		c_D7N = c_VYO;
		c_DA = c_WYO;
		c_DR = c_XYO;
		c_E7N = c_YYO;
	}

	/// <summary>
	/// Empty string, Guid.Empty and these enum members make up the cleared state.
	/// </summary>
	public void c_NZN()
	{
		this.Cancel = false;
		c_F7N = false;
		c_JUA = String.Empty;
		c_UYO = c_FZN.c_HJO;
		c_D7N = c_HZN.c_JZN;
		c_DA = Guid.Empty;
		c_DR = c_GZN.c_DNO;
		c_E7N = false;
	}
}
