/*
 * Loads a native library from this assembly's folder and binds its exported functions to typed
 * delegates. The constructor builds the full library path from the assembly location and appends
 * that folder to the process PATH, which Windows searches when resolving the library's dependent
 * DLLs. Connect then loads the library and looks up each export by name, filling the public
 * delegate fields, which stay null until it runs. GetNorratroRcBitmap wraps one export to turn a
 * returned bitmap handle into a WPF image, and the finalizer frees the library handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace fenteLor
{
    /// <summary>
    /// 动态库导出函数信息
    /// </summary>
    class IDllImport
    {
	    [DllImport("kernel32.dll",EntryPoint="LoadLibrary")]
	    static extern IntPtr LoadLibrary(String path);
	    [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
	    static extern IntPtr GetProcAddress(IntPtr lib, String funcName);
	    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
	    static extern bool FreeLibrary(IntPtr lib);
	    private IntPtr m_hLib;
	    private string m_strDllPathName;

	    public delegate IntPtr QGETYJKRCBITMAP(uint nResId, int bLarge);

	    public delegate int QSTARTSPLASHWND(uint uMilliseconds);

	    public delegate int QSTOPSPLASHWND();

	    public delegate long QSTARTUPYJKS(IntPtr hRevitWnd);

	    public delegate long QCLOSEUPYJKS();

	    public delegate long QENTERYJKSTAGESECTION(string strProjectPath, string strLabelIds, int nEnterType);

	    public delegate long QLEAVEYJKSTAGESECTION();

	    public delegate long QSETYJKCURRENTLABEL(string strLabelId);

	    public delegate int QRUNYJKCOMMAND(string strCommand, int nTypeKey, int bTransparent);

	    /// <summary>
	    /// length is passed by reference, so the native function can both read and change it.
	    /// </summary>
	    public delegate int QXMLCOLLECTRIBBONTAB(string strTabIds, byte[] btXml, ref uint length);

	    public QGETYJKRCBITMAP QGetNorratroRcBitmap;

	    public QSTARTSPLASHWND QStartSplashWnd;

	    public QSTOPSPLASHWND QStopSplashWnd;

	    public QSTARTUPYJKS QStartupYjks;

	    public QCLOSEUPYJKS QCloseupYjks;

	    public QENTERYJKSTAGESECTION QEnterNorratroStageSection;

	    public QLEAVEYJKSTAGESECTION QLeaveNorratroStageSection;

	    public QSETYJKCURRENTLABEL QSetNorratroCurrentLabel;

	    public QRUNYJKCOMMAND QRunNorratroCommand;

	    public QXMLCOLLECTRIBBONTAB QXmlCollectRibbonTab;


	    /// <summary>
	    /// The export name must match exactly, and t must be the delegate type that Connect then
	    /// casts the result to.
	    /// </summary>
	    private Delegate InvokeLoad(String strApi, Type t)
	    {
		    IntPtr pInt = GetProcAddress(m_hLib, strApi);
		    return Marshal.GetDelegateForFunctionPointer(pInt,t);
	    }
	    /// <summary>
	    /// Wraps an address that has already been looked up, with no name lookup.
	    /// </summary>
	    private Delegate InvokeLoad(IntPtr pInt,Type t)
	    {
		    return Marshal.GetDelegateForFunctionPointer(pInt,t);
	    }
	    /// <summary>
	    /// Must run before any Q field or GetNorratroRcBitmap is used, since those fields are null
	    /// until this method fills them.
	    /// </summary>
	    public void Connect()
	    {
		    // The handle is kept in m_hLib so that the finalizer can free it later.
		    m_hLib = LoadLibrary(m_strDllPathName);
            QGetNorratroRcBitmap = (QGETYJKRCBITMAP)InvokeLoad("QGetNorratroRcBitmap", typeof(QGETYJKRCBITMAP));
            QStartSplashWnd = (QSTARTSPLASHWND)InvokeLoad("QStartSplashWnd", typeof(QSTARTSPLASHWND));
            QStopSplashWnd = (QSTOPSPLASHWND)InvokeLoad("QStopSplashWnd", typeof(QSTOPSPLASHWND));
            QStartupYjks = (QSTARTUPYJKS)InvokeLoad("QStartupYjks", typeof(QSTARTUPYJKS));
            QCloseupYjks = (QCLOSEUPYJKS)InvokeLoad("QCloseupYjks", typeof(QCLOSEUPYJKS));
            QEnterNorratroStageSection = (QENTERYJKSTAGESECTION)InvokeLoad("QEnterNorratroStageSection", typeof(QENTERYJKSTAGESECTION));
            QLeaveNorratroStageSection = (QLEAVEYJKSTAGESECTION)InvokeLoad("QLeaveNorratroStageSection", typeof(QLEAVEYJKSTAGESECTION));
            QSetNorratroCurrentLabel = (QSETYJKCURRENTLABEL)InvokeLoad("QSetNorratroCurrentLabel", typeof(QSETYJKCURRENTLABEL));
            QRunNorratroCommand = (QRUNYJKCOMMAND)InvokeLoad("QRunNorratroCommand", typeof(QRUNYJKCOMMAND));
            QXmlCollectRibbonTab = (QXMLCOLLECTRIBBONTAB)InvokeLoad("QXmlCollectRibbonTab", typeof(QXMLCOLLECTRIBBONTAB));
	    }

	    /// <summary>
	    /// The engine's bitmap resource nResId, large when bLarge is 1, as an image for the ribbon.
	    /// </summary>
	    public BitmapSource GetNorratroRcBitmap(uint nResId, int bLarge)
	    {
		    IntPtr hBitmap = QGetNorratroRcBitmap(nResId, bLarge);
		    // Int32Rect.Empty takes the whole bitmap and IntPtr.Zero means no palette.
		    return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
	    }

	    public IDllImport(string strDllName)
	    {
		    //获取当前程序安装目录
		    string strPath = Path.GetDirectoryName(typeof(IDllImport).Assembly.Location) + "\\";

		    // strPath already ends with a backslash, so for a folder C:\Addin and "x.dll" this
		    // gives C:\Addin\x.dll.
		    m_strDllPathName = strPath + strDllName;
		    m_hLib = IntPtr.Zero;

		    //设置环境变量
		    string strEnv = Environment.GetEnvironmentVariable("path");
		    // Appending to the end means that folders already on PATH are searched before this
		    // one.
		    strEnv = strEnv + ";" + strPath;
		    Environment.SetEnvironmentVariable("path", strEnv);
	    }

	    /// <summary>
	    /// Runs only when the instance is finalized, so the library stays loaded until then.
	    /// </summary>
	    ~IDllImport()
	    {
		    if(m_hLib != IntPtr.Zero)
		    {
			    FreeLibrary(m_hLib);
		    }
	    }
    }

    /// <summary>
    /// Does only the PATH step of the IDllImport constructor, for the same folder.
    /// </summary>
    class IEnvSetting
    {
	    public IEnvSetting()
	    {
		    //获取当前程序安装目录
            string strPath = Path.GetDirectoryName(typeof(IDllImport).Assembly.Location) + "\\";
		    //设置PATH环境变量
            string strEnv = Environment.GetEnvironmentVariable("path");
		    strEnv = strEnv + ";" + strPath;
		    Environment.SetEnvironmentVariable("path", strEnv);
	    }
    }


}
