/*
 * Loads an image file into memory and, when rightImage is set, turns it upright by its EXIF
 * orientation tag (property 274). GetImageFromFile reads the file's bytes, decodes them through a
 * MemoryStream and asks GetRotateFlip which RotateFlipType the tag calls for. After rotating, it
 * zeroes the tag so a later call finds no rotation to apply.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TorlaRo
{
   public static class ImageHelper
   {
       public static System.Drawing.Image GetImageFromFile(string fileName, bool rightImage)
       {
           Image img = null;

           // Open file for reading
           using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
           {
               // Reading the whole file into a buffer lets the file stream close before decoding,
               // so the returned image does not hold the file open.
               byte[] imageBytes = new byte[fs.Length];

               fs.Read(imageBytes, 0, imageBytes.Length);
               fs.Close();

               // The MemoryStream stays open because a GDI+ Image decoded from a stream keeps
               // reading from that stream for the image's lifetime.
               img = Image.FromStream(new System.IO.MemoryStream(imageBytes));

               if (img != null)
               {
                   if (rightImage)
                   {
                     RotateFlipType flipType = GetRotateFlip(img);
                       // Example: tag value 6 gives Rotate90FlipNone, a quarter turn clockwise.
                       // Value 1 or a missing tag gives no change, so the tag is left as it is.
                       if (flipType != RotateFlipType.RotateNoneFlipNone)
                       {
                            img.RotateFlip(flipType);
                            // reset orientation so it won't be rotated again
                            PropertyItem orientation = img.GetPropertyItem(274);
                            if(orientation != null)
                            {
                                // GetRotateFlip reads only this first byte, and 0 matches none of
                                // its cases, so it yields RotateNoneFlipNone.
                                orientation.Value[0] = 0;
                                img.SetPropertyItem(orientation);
                            }
                       }
                   }
               }

               imageBytes = null;


           }

           // Reset GC
           GC.Collect();

           // Return image
           return img;

       }
       /// <summary>
       /// A null image, a missing tag, values outside 1 to 8 and any exception all give
       /// RotateNoneFlipNone, because the try block turns every failure into no rotation.
       /// </summary>
       private static RotateFlipType GetRotateFlip(Image imageToRotateorFlip)
       {
           RotateFlipType type = RotateFlipType.RotateNoneFlipNone;

           try
           {
               if ( imageToRotateorFlip != null)
               {                    
                    bool found = false;
                    for ( int i=0; i< imageToRotateorFlip.PropertyIdList.Length;i++)
                    {
                        if(imageToRotateorFlip.PropertyIdList[i] == 274)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found  )
                    {
                        PropertyItem pi = imageToRotateorFlip.GetPropertyItem(274);
                        if ( pi  != null)
                        {
                            int orientation = Convert.ToInt32(pi.Value[0]);
                            // Values 2, 4, 5 and 7 add a horizontal mirror to no turn, a half
                            // turn, a quarter turn and a three-quarter turn.
                            switch (orientation)
                            {
                                case 1:
				        type = RotateFlipType.RotateNoneFlipNone;
                                break;
                                case 2:
                                   type = RotateFlipType.RotateNoneFlipX;
                                break;
                                case 3:
                                   type = RotateFlipType.Rotate180FlipNone;
                                break;
                                case 4:
                                   type = RotateFlipType.Rotate180FlipX;
                                break;
                                case 5:
                                   type = RotateFlipType.Rotate90FlipX;
                                break;
                                case 6:
                                   type = RotateFlipType.Rotate90FlipNone;
                                break;
                                case 7:
                                   type = RotateFlipType.Rotate270FlipX;
                                break;
                                case 8:
                                   type = RotateFlipType.Rotate270FlipNone;
                                break;
                            }
                        }
                    }
               }
           }
           catch (Exception )
           {
               type = RotateFlipType.RotateNoneFlipNone;
           }
           return type;
       }
   }
}
