/*
 * Turns each call into an argument object handed to a matching method on one shared c_AXN
 * instance. Every method follows the same steps: build a fresh holder from its parameters, call
 * the c_AXN method with that instance as first argument, then copy chosen holder fields back into
 * ref parameters. Parameters passed by value are only read, so a callee's changes to their holder
 * fields are dropped. Methods with no data pass a new System.EventArgs instead.
 */
using System;



internal class c_SRO : c_URO
{

	/// <summary>
	/// Target of every forwarding call; assigned only in the constructor, so all calls go to the
	/// same instance.
	/// </summary>
	private c_AXN c_L8;

	/// <summary>
	/// Stores the instance as given, with no check; every method below forwards to it.
	/// </summary>
	public c_SRO(c_AXN commonMethods)
	{
		c_L8 = commonMethods;
	}

	/// <summary>
	/// c_F4N goes in by value and is not written back; the other five values and the flag are
	/// copied from args after c_AVO, so the copy-back must follow the call.
	/// </summary>
	public virtual void c_HSO(object c_F4N, ref object c_G1N, ref object c_DR, ref object c_XUO, ref object c_YUO, ref object c_RLD, ref bool c_GJM)
	{
		c_GSO args = new c_GSO(c_F4N, c_G1N, c_DR, c_XUO, c_YUO, c_RLD, c_GJM);
		c_L8.c_AVO(c_L8, args);
		c_G1N = args.c_G1N;
		c_DR = args.c_DR;
		c_XUO = args.c_XUO;
		c_YUO = args.c_YUO;
		c_RLD = args.c_RLD;
		c_GJM = args.c_GJM;
	}

	/// <summary>
	/// Round-trips both ints: if the callee sets args.c_FYO to 5, the caller's c_FYO is 5
	/// afterwards.
	/// </summary>
	public virtual void c_KSO(ref int c_FYO, ref int c_GYO)
	{
		c_JSO args = new c_JSO(c_FYO, c_GYO);
		c_L8.c_BVO(c_L8, args);
		c_FYO = args.c_FYO;
		c_GYO = args.c_GYO;
	}

	/// <summary>
	/// Notification only: no value returns to the caller.
	/// </summary>
	public virtual void c_LSO(int c_EZ, bool c_QX)
	{
		c_MSO args = new c_MSO(c_EZ, c_QX);
		c_L8.c_CVO(c_L8, args);
	}

	/// <summary>
	/// c_XYN has the same shape as c_QXN used by c_M0N, but this call goes to c_DVO; only c_G1N
	/// comes back.
	/// </summary>
	public virtual void c_E0N(object c_F4N, ref object c_G1N)
	{
		c_XYN args = new c_XYN(c_F4N, c_G1N);
		c_L8.c_DVO(c_L8, args);
		c_G1N = args.c_G1N;
	}

	/// <summary>
	/// A new EventArgs is built for each call rather than shared.
	/// </summary>
	public virtual void c_NSO()
	{
		System.EventArgs args = new System.EventArgs();

		c_L8.c_EVO(c_L8, args);
	}

	public virtual void c_OSO()
	{
		System.EventArgs args = new System.EventArgs();

		c_L8.c_FVO(c_L8, args);
	}

	/// <summary>
	/// The flag is seeded with the caller's value, so a callee that leaves it alone returns it
	/// unchanged.
	/// </summary>
	public virtual void c_QSO(ref bool c_GJM)
	{
		c_PSO args = new c_PSO(c_GJM);
		c_L8.c_GVO(c_L8, args);
		c_GJM = args.c_GJM;
	}

	public virtual void c_M0N(object c_F4N, ref object c_G1N)
	{
		c_QXN args = new c_QXN(c_F4N, c_G1N);
		c_L8.c_HVO(c_L8, args);
		c_G1N = args.c_G1N;
	}

	/// <summary>
	/// c_F4N is input only; the three other objects and the flag are written back after c_JVO.
	/// </summary>
	public virtual void c_J0N(object c_F4N, ref object c_G1N, ref object c_HYO, ref object c_G4N, ref bool c_GJM)
	{
		c_AZN args = new c_AZN(c_F4N, c_G1N, c_HYO, c_G4N, c_GJM);
		c_L8.c_JVO(c_L8, args);
		c_G1N = args.c_G1N;
		c_HYO = args.c_HYO;
		c_G4N = args.c_G4N;
		c_GJM = args.c_GJM;
	}

	/// <summary>
	/// Same round trip as c_SSO below, but without the uint and strings, through c_ZYN and c_KVO.
	/// </summary>
	public virtual void c_G0N(ref object c_TXO, ref bool c_GJM)
	{
		c_ZYN args = new c_ZYN(c_TXO, c_GJM);
		c_L8.c_KVO(c_L8, args);
		c_TXO = args.c_TXO;
		c_GJM = args.c_GJM;
	}

	/// <summary>
	/// c_NKA, c_DYO and c_EYO are input only; a callee changing them in args has no effect on the
	/// caller.
	/// </summary>
	public virtual void c_SSO(ref object c_TXO, ref bool c_GJM, uint c_NKA, string c_DYO, string c_EYO)
	{
		c_RSO args = new c_RSO(c_TXO, c_GJM, c_NKA, c_DYO, c_EYO);
		c_L8.c_MVO(c_L8, args);
		c_TXO = args.c_TXO;
		c_GJM = args.c_GJM;
	}

	/// <summary>
	/// Like every other method here without ref parameters, reads nothing back after the call.
	/// </summary>
	public virtual void c_USO(bool c_JYO)
	{
		c_TSO args = new c_TSO(c_JYO);
		c_L8.c_LVO(c_L8, args);
	}

	public virtual void c_WSO(bool c_KYO)
	{
		c_VSO args = new c_VSO(c_KYO);
		c_L8.c_NVO(c_L8, args);
	}

	public virtual void c_XSO()
	{
		System.EventArgs args = new System.EventArgs();

		c_L8.c_OVO(c_L8, args);
	}

	public virtual void c_ZSO(bool c_MYO)
	{
		c_YSO args = new c_YSO(c_MYO);
		c_L8.c_PVO(c_L8, args);
	}

	public virtual void c_BTO(bool c_LYO)
	{
		c_ATO args = new c_ATO(c_LYO);
		c_L8.c_QVO(c_L8, args);
	}

	public virtual void c_DTO(bool c_NYO)
	{
		c_CTO args = new c_CTO(c_NYO);
		c_L8.c_RVO(c_L8, args);
	}

	public virtual void c_FTO(bool c_OYO)
	{
		c_ETO args = new c_ETO(c_OYO);
		c_L8.c_SVO(c_L8, args);
	}

	public virtual void c_HTO(object c_F4N)
	{
		c_GTO args = new c_GTO(c_F4N);
		c_L8.c_TVO(c_L8, args);
	}

	public virtual void c_KTO(object c_F4N)
	{
		c_JTO args = new c_JTO(c_F4N);
		c_L8.c_UVO(c_L8, args);
	}

	public virtual void c_LTO(bool c_CYO)
	{
		c_MTO args = new c_MTO(c_CYO);
		c_L8.c_VVO(c_L8, args);
	}

	public virtual void c_OTO(int c_PYO, int c_QYO)
	{
		c_NTO args = new c_NTO(c_PYO, c_QYO);
		c_L8.c_WVO(c_L8, args);
	}

	public virtual void c_QTO(string c_PXO)
	{
		c_PTO args = new c_PTO(c_PXO);
		c_L8.c_XVO(c_L8, args);
	}

	public virtual void c_STO(int c_RYO)
	{
		c_RTO args = new c_RTO(c_RYO);
		c_L8.c_YVO(c_L8, args);
	}

	/// <summary>
	/// Takes the same kind of string as c_WTO but uses a different holder and target, c_TTO and
	/// c_ZVO.
	/// </summary>
	public virtual void c_UTO(string c_MP)
	{
		c_TTO args = new c_TTO(c_MP);
		c_L8.c_ZVO(c_L8, args);
	}

	public virtual void c_WTO(string c_MP)
	{
		c_VTO args = new c_VTO(c_MP);
		c_L8.c_AWO(c_L8, args);
	}

	/// <summary>
	/// c_F4N is input only; c_AYO and c_BYO are copied back after c_BWO returns.
	/// </summary>
	public virtual void c_YTO(object c_F4N, ref object c_AYO, ref object c_BYO)
	{
		c_XTO args = new c_XTO(c_F4N, c_AYO, c_BYO);
		c_L8.c_BWO(c_L8, args);
		c_AYO = args.c_AYO;
		c_BYO = args.c_BYO;
	}

	/// <summary>
	/// c_SYO is input only; just c_GJM is written back after c_CWO.
	/// </summary>
	public virtual void c_AUO(bool c_SYO, ref bool c_GJM)
	{
		c_ZTO args = new c_ZTO(c_SYO, c_GJM);
		c_L8.c_CWO(c_L8, args);
		c_GJM = args.c_GJM;
	}

	public virtual void c_CUO(int c_CNN)
	{
		c_BUO args = new c_BUO(c_CNN);
		c_L8.c_DWO(c_L8, args);
	}

	public virtual void c_EUO(int c_DQF)
	{
		c_DUO args = new c_DUO(c_DQF);
		c_L8.c_EWO(c_L8, args);
	}

	public virtual void c_GUO(bool c_TYO)
	{
		c_FUO args = new c_FUO(c_TYO);
		c_L8.c_FWO(c_L8, args);
	}

	public virtual void c_JUO(int c_A2A)
	{
		c_HUO args = new c_HUO(c_A2A);
		c_L8.c_GWO(c_L8, args);
	}

	public virtual void c_MUO(int c_BNN)
	{
		c_KUO args = new c_KUO(c_BNN);
		c_L8.c_HWO(c_L8, args);
	}
}
