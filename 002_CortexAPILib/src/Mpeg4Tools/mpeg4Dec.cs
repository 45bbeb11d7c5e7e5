/*
 * Wraps the native xvid library to decode MPEG-4 frames into packed 24-bit BGR pixel buffers. Init
 * must run first. It initializes the library and, only if that returns 0, creates a decoder whose
 * native handle is stored in Handle. Each decode call then hands one input buffer to that handle,
 * Invert swaps colour byte order in place, and Dispose destroys the handle. A per-instance lock
 * keeps decoding and destruction from overlapping, while a static counter under its own static
 * lock tracks live decoders across all instances.
 */
namespace Mpeg4Tools
{
  using System;
  using System.Runtime.InteropServices;

  public class mpeg4Dec : IDisposable
  {
    [DllImport("xvidcore.dll")]
    public static extern int xvid_global(IntPtr handle, int opt, IntPtr param1,
                                         IntPtr param2 /*void * */ );
    [DllImport("xvidcore.dll")]
    private static extern int xvid_decore(IntPtr handle, int opt, IntPtr param1,
                                          IntPtr param2 /*void * */ );

    /* xvid_decore() opt flags */
    private const int XVID_DEC_CREATE = 0;
    private const int XVID_DEC_DESTROY = 1;
    private const int XVID_DEC_DECODE = 2;


    /* Post Processing Flags */
    private const int XVID_LOWDELAY = 1;
    private const int XVID_DISCONTINUITY = 2;
    private const int XVID_DEBLOCKY = 4;
    private const int XVID_DEBLOCKUV = 8;
    private const int XVID_FILMEFFECT = 16;
    private const int XVID_DERINGUV = 32;
    private const int XVID_DERINGY = 64;

    private const int XVID_CPU_FORCE = -2147483648; /* (1<<31) */
    private const uint XVID_CPU_ASM = 128; /* (1<<7)  */

    /* Colorspace defines */

    /* Planar YUV format */
    private const int XVID_CSP_PLANAR = 1;

    /* Flat user format */
    private const int XVID_CSP_USER = 1;

    /* Planar colorspaces */
    private const int XVID_CSP_I420 = 2;
    private const int XVID_CSP_YV12 = 4;

    /* Packed colorspaces */
    private const int XVID_CSP_YUY2 = 8;
    private const int XVID_CSP_UYVY = 16;
    private const int XVID_CSP_YVYU = 32;
    private const int XVID_CSP_BGRA = 64;
    private const int XVID_CSP_ABGR = 128;
    private const int XVID_CSP_RGBA = 256;
    private const int XVID_CSP_ARGB = 32768;
    private const int XVID_CSP_BGR = 512;
    private const int XVID_CSP_RGB555 = 1024;
    private const int XVID_CSP_RGB565 = 2048;

    private const int XVID_CSP_SLICE = 4096;
    private const int XVID_CSP_INTERNAL = 8192;
    private const int XVID_CSP_NULL = 16384;

    private const int XVID_CSP_VFLIP = -2147483648; /* (1<<31) */


    /// <summary>
    /// Sequential layout makes these classes match the native structs field by field, so reordering
    /// or adding fields changes what the library reads; each is copied into a pinned byte buffer
    /// before a native call.
    /// </summary>
    [StructLayout ( LayoutKind.Sequential, Pack = 8 )]private class xvid_gbl_init_t
    {
      public int version;
      public uint cpu_flags; // unsigned int
      public int debug;
    }

    [StructLayout ( LayoutKind.Sequential, Pack = 8 )]private class xvid_dec_create_t
    {
      public int version;
      public int width;
      public int height;
      public IntPtr handle;
      public int fourcc; // xvid 1.3 reads these two as well
      public int num_threads;
    }
    [StructLayout ( LayoutKind.Sequential, Pack = 8 )]private class xvid_image_t
    {
      public int csp; // input: colorspace

      /// <summary>
      /// These map to fixed four-element arrays held inline, so plane and stride must be given
      /// arrays of exactly four entries before marshalling, as decode does.
      /// </summary>
      [MarshalAs ( UnmanagedType.ByValArray, SizeConst = 4 )]
      public IntPtr [ ] plane; // pointers for planar formats
      [MarshalAs ( UnmanagedType.ByValArray, SizeConst = 4 )]
      public int [ ] stride;
    }

    [StructLayout ( LayoutKind.Sequential, Pack = 8 )]private class xvid_dec_frame_t
    {
      public int version;

      /* Bitstream */
      public int general; //	unsigned int general;	/* One or several XVID_DEC_* flags */
      public IntPtr bitstream; //void * bitstream;		/* Input stream, pointer to the first byte */
      public int length; // int length;		/* Input: Available data; Output: Bytes used */

      /* Output */
      public xvid_image_t output; //xvid_image_t output;	/* Output image and colorspace */

      /* Brightness */
      public int brightness;
    }

    /// <summary>
    /// 构造版本号
    /// </summary>
    private int MakeVersion ( int a, int b, int c )
    {
      int x = (int)(a & 0xff);
      int y = (int)(b & 0xff);
      int z = (int)(c & 0xff);

      // Packs three bytes into one int, e.g. 1,2,2 gives 0x010202 = 66050; inputs above 255 keep
      // only their low 8 bits.
      int version = ( x << 16 ) + ( y << 8 ) + z;
      return version;
    }


    /// <summary>
    /// 初始化解码器 首先调用xvid_global获得版本号处理器类型，然后调用Create初始化解码器
    /// </summary>
    public unsafe int Init()
    {
      xvid_gbl_init_t init = new xvid_gbl_init_t ( );

      init.version = MakeVersion ( 1, 2, 2 );
      init.cpu_flags = 0;

      init.debug = 0;

      int size = Marshal.SizeOf ( init );
      byte [ ] b_init = new byte [ size ];
      IntPtr ptr = IntPtr.Zero;
      int ret = -1;
      // The struct is marshalled into a pinned buffer, passed to the library, then read back so
      // fields the library writes reach init.
      fixed ( byte* p = b_init )
      {
        ptr = new IntPtr ( p );
        Marshal.StructureToPtr ( init, ptr, false );
        ret = xvid_global ( IntPtr.Zero, 0, ptr, IntPtr.Zero );
        Marshal.PtrToStructure ( ptr, init );
      }
      // A decoder is created only when global initialization returns 0; otherwise that code is
      // returned unchanged.
      if ( ret == 0 )
        ret = Create ( );
      return ret;
    }

    /// <summary>
    /// 创建解码器
    /// </summary>
    private unsafe int Create ( )
    {
      int ret = -1;
      xvid_dec_create_t xvidCreate = new xvid_dec_create_t ( );

      xvidCreate.version = MakeVersion ( 1, 2, 2 );
      xvidCreate.width = 0;
      xvidCreate.height = 0;

      int size = Marshal.SizeOf ( xvidCreate );
      byte [ ] b_init = new byte [ size ];
      IntPtr ptr = IntPtr.Zero;
      fixed ( byte* p = b_init )
      {
        ptr = new IntPtr ( p );
        Marshal.StructureToPtr ( xvidCreate, ptr, false );
        // A zero handle with the create option asks for a new decoder; its handle is written into
        // the struct and read out by PtrToStructure.
        ret = xvid_decore ( IntPtr.Zero, XVID_DEC_CREATE, ptr, IntPtr.Zero );
        Marshal.PtrToStructure ( ptr, xvidCreate );
      }

      if ( ret == 0 )
      {
        // Handle and the flags change under syncDecoder so decode and Destroy never see them
        // half-set; clearing disposed here is what lets Dispose reach Destroy.
        lock ( syncDecoder )
        {
          Handle = xvidCreate.handle;
          lock ( sync )
            iCount++;
          created = true;
          disposed = false;
        };
        LorbeDex.MU.OutputDebugString ( string.Format ( "DecoderCounter: Created {0}", iCount ) );
      }

      return ret;
    }

    /// <summary>
    /// 关闭解码器
    /// </summary>
    private int Destroy ( )
    {
      int ret = 0;
      if ( created )
      {
        if ( created )// possibly got destroyed in the middle of time
        {
          string s = null;
          lock ( syncDecoder )
          {
            // Checked again inside the lock because another thread may have destroyed the decoder
            // after the outer checks.
            if ( created )
            {
              ret = xvid_decore ( Handle, XVID_DEC_DESTROY, IntPtr.Zero, IntPtr.Zero );
              // Handle is cleared even when the native destroy fails, so later decode calls return
              // -1; created and the live count change only on success.
              Handle = IntPtr.Zero;
              if ( ret == 0 )
              {
                lock ( sync )
                  iCount--;
                s = "destroyed";
                created = false;
              }
              else
                s = "failed";
            }
          };
          if ( s != null )
            LorbeDex.MU.OutputDebugString ( string.Format ( "DecoderCounter: {1} {0}", iCount, s ) );
        }
      }
      return ret;
    }

    /// <summary>
    /// 解码
    /// </summary>
    /// <param name="mpg4Frame">输入mpg4数据</param>
    /// <param name="readOffset">输入数据偏移量</param>
    /// <param name="width">mpeg4图像大小</param>
    /// <param name="height">mpeg4图像大小</param>
    /// <param name="RGBFrame">输出图像数据</param>
    /// <param name="writeOffset">输出图像偏移量</param>
    /// <returns>操作成功码</returns>
    public unsafe int decode ( byte [ ] mpg4Frame, int readOffset, int width, int height, ref byte [ ] RGBFrame, int writeOffset )
    {
      int stride = ( ( width ) + 31 ) & ~31;
      int ret = -1;

      xvid_dec_frame_t xvidFrame = new xvid_dec_frame_t ( );
      xvidFrame.version = MakeVersion ( 1, 2, 2 );
      // Everything after readOffset is offered as input; readOffset must index an existing element
      // because its address is pinned below.
      xvidFrame.length = mpg4Frame.Length - readOffset;

      xvidFrame.general = 0; // 0是持续解码，1是单帧解码

      xvidFrame.output = new xvid_image_t ( );
      xvidFrame.output.plane = new IntPtr [ 4 ];
      xvidFrame.output.stride = new int [ 4 ];

      // Output is one packed BGR plane with rows of width*3 bytes, so RGBFrame from writeOffset
      // needs room for every decoded row at that stride.
      xvidFrame.output.csp = XVID_CSP_BGR;
      xvidFrame.output.stride [ 0 ] = width * 3;

      fixed ( byte* rdptr = &mpg4Frame [ readOffset ], wrptr = &RGBFrame [ writeOffset ] )
      {
        xvidFrame.bitstream = new IntPtr ( rdptr );
        IntPtr output_ptr = new IntPtr ( wrptr );
        xvidFrame.output.plane [ 0 ] = output_ptr;

        int size = Marshal.SizeOf ( xvidFrame );
        byte [ ] b_init = new byte [ size ];
        lock ( syncDecoder )
        {
          // With no live handle the call returns -1 without touching the buffers; holding the lock
          // keeps Destroy from freeing the handle mid-decode.
          if ( Handle != IntPtr.Zero )
          {
            fixed ( byte* p = b_init )
            {
              IntPtr ptr = new IntPtr ( p );
              Marshal.StructureToPtr ( xvidFrame, ptr, false );
              ret = xvid_decore ( Handle, XVID_DEC_DECODE, ptr, IntPtr.Zero );
            }
          }


        };
      }

      return ret;
    }

    /// <summary>
    /// 图像反转
    /// </summary>
    public void Invert ( ref byte[] RGBFrame, int offset, int width, int height )
    {
      // Swaps the first and third byte of each 3-byte pixel over width*height pixels from offset,
      // e.g. 10,20,30 becomes 30,20,10; a second pass restores the data.
      int total = offset + width * height * 3;
      for ( int i = offset; i < total; i += 3 )
      {
        byte t = RGBFrame [ i ];
        RGBFrame [ i ] = RGBFrame [ i + 2 ];
        RGBFrame [ i + 2 ] = t;
      }
    }

    #region IDisposable 成员
    private object syncDecoder = new object ( );
    /// <summary>
    /// Starts true so Dispose does nothing until Create succeeds.
    /// </summary>
    private bool disposed = true;

    public IntPtr Handle = IntPtr.Zero;
    private bool created = false;

    public void Dispose ( )
    {
      Dispose ( true );
      GC.SuppressFinalize ( this );
    }

    protected virtual void Dispose ( bool disposing )
    {
      if ( !this.disposed )
      {
        // Destroy runs under syncDecoder, so it cannot overlap a decode on this instance.
        lock ( syncDecoder )
        {
          this.Destroy ( ); disposed = true; // free allocated resources
        }
      }
    }
    /// <summary>
    /// Counts decoders created and not yet destroyed across all instances, guarded by the static
    /// sync object and logged on each change.
    /// </summary>
    private static int iCount = 0;
    static private object sync = new object ( );
    #endregion
  }
}
