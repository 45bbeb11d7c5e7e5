using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace LorbeDex
{
	public class GU
	{
		public static unsafe Boolean FlipRB(Bitmap b)
		{
			try
			{
				// GDI+ still lies to us - the return format is BGR, NOT RGB.
				// So invert this...
				BitmapData bmData = b.LockBits(new Rectangle(0, 0, b.Width, b.Height),
					ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);


				int stride = bmData.Stride;
				IntPtr Scan0 = bmData.Scan0;
					/*unsafe requires of Internal Decorator above compiler directive */
					byte* p = (byte*)(void*)Scan0;
					byte tmp;
					/* Instead of working with the individual rows, we can work use this rather
					 * than working with a scrambled matrix, the image will still not be in the
					 * correct order, and we can let the MIL sort this out when the MIL_Image 
					 * is created. This way is much faster and much more simple... */
					int iTotalPixels = b.Height * b.Width; //720*512

					// Pixels are walked row by row, skipping the padding bytes at each row end,
					// e.g. 720*512 = 368,640 pixels, or 1,105,920 bytes.
					for (int i = 0; i < iTotalPixels; i++, p += 3) //iterate THREE bytes
					{
						// Swapping bytes 0 and 2 exchanges blue and red; green at byte 1 stays
						// put.
						tmp = p[0];
						p[0] = p[2];
						p[2] = tmp;
						if ((i + 1) % b.Width == 0) p += stride - b.Width * 3;
					}

				b.UnlockBits(bmData);
				return true;

			}
			catch (Exception ex) { MU.DebugOut(EvnoBex.StartUpApplication.AppName, ex); return false; }
		}

		public static unsafe void CIF2QCIF(ref Bitmap bmParm)
		{
			try
			{
				//bmParm is an output variable
				/* Converts a 720x512 (16:9) widescreen image to 360x256
				 * Limitation of MIL is using only standard sized images
				 * i.e. powers of 2, unless the MIL_ID is allocated with edges aligned
				 * I can't be bothered to do this, so simply reworked the image handler
				 * to work with the closest standard image which is a 360x256
				 * image */
		
				BitmapData bmData = bmParm.LockBits(new Rectangle(0, 0, bmParm.Width, bmParm.Height),
					ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				int stride     = bmData.Stride;
				IntPtr Scan0   = bmData.Scan0;
				/* image which is half the size of the original, in terms of dimensions */
				Bitmap bmGhost = new Bitmap( (int)(bmParm.Width * .5), (int)(bmParm.Height * .5));
					
					// The half-size bitmap is created without a format argument, so it is locked
					// here as 24-bit to match the source layout.
					BitmapData bmGhostData = bmGhost.LockBits(new Rectangle(0, 0, bmGhost.Width, bmGhost.Height),
						ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

					IntPtr GhostScan0 = bmGhostData.Scan0;
					/*unsafe requires of Internal Decorator above compiler directive */
					byte* pOrig  = (byte*)(void*)Scan0;
					byte* pGhost = (byte*)(void*)GhostScan0;

					/* This allows for many arbitrary shaped images to be handled */
					Int32[] tmpInt32 = new Int32[bmGhost.Height * bmGhost.Width * 3];

					Int32 iArrayCount  = 0;
					Int32 iEndOfLineAdvance = bmGhost.Width * 3;
					//fake iteration through origin bitmap
					//#       #
					//Think of 
					//#       #
					// as this one image
					for (Int32 iOrigRow = 0; iOrigRow < bmGhost.Height; iOrigRow++)
					{
						// two source lines are summed into one output line
						for (Int32 iDoubleLine = 0; iDoubleLine < 2; iDoubleLine++)
						{
							// Resetting here makes the second source row of each pair add into the
							// same output row as the first.
							iArrayCount = iOrigRow * iEndOfLineAdvance;
							for (Int32 iGhostCol = 0; iGhostCol < bmGhost.Width; iGhostCol++)
							{
								// basically scan the 2 pixels (horz) per byte array field (B G R)
								for (Int32 iDoublePixel = 0; iDoublePixel < 2; iDoublePixel++)
								{
									// Each output channel collects four source bytes, two across
									// and two down, so the sum is at most 4*255 = 1020, which fits
									// easily in an Int32.
									tmpInt32[iArrayCount] += *pOrig; pOrig++;
									tmpInt32[iArrayCount + 1] += *pOrig; pOrig++;
									tmpInt32[iArrayCount + 2] += *pOrig; pOrig++;
								}
								iArrayCount += 3;
							}
							pOrig = (byte*)(void*)Scan0 + (iOrigRow * 2 + iDoubleLine + 1) * stride;

						}

					}

					// Average it all out
					iArrayCount = 0;
					Int32 iGhostSize = bmGhost.Height * bmGhost.Width * 3;
					// The output is filled row by row, each row of Width*3 bytes starting at its stride.
					for (Int32 iGhostPixBytes = 0; iGhostPixBytes < iGhostSize; iGhostPixBytes++)
					{
						if (iGhostPixBytes % iEndOfLineAdvance == 0) pGhost = (byte*)(void*)GhostScan0 + (iGhostPixBytes / iEndOfLineAdvance) * bmGhostData.Stride;
						*pGhost = (byte)(tmpInt32[iArrayCount++] >> 2); //equivalent to sum_of_value/4 (4 is the area of our mini-scanning rec). sum_scanners/(width*height)
						pGhost++;
					}
				bmParm.UnlockBits(bmData);
				bmGhost.UnlockBits(bmGhostData);

				// bmParm is passed by ref, so the caller now receives the reduced image
				bmParm = bmGhost;

			}
			catch (Exception ex)
            {
                MU.DebugOut(EvnoBex.StartUpApplication.AppName, ex);
            }

		}
	}
}
