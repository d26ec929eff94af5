/*
 * Holds the data for one point-of-sale button (sequence, caption, command, description, button
 * type and raw image bytes) and offers a factory that builds a URL-type button from a command
 * string and an image file. The factory fills every property and reads the file into a buffer of
 * the file's length, setting ImageSize to that buffer's length. The Image and ImageSize setters
 * are independent, so code that sets Image directly has to set ImageSize as well.
 */
using System.IO;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Summary description for POSButton.
    /// </summary>
    public class POSButton : Entity
    {
        public const int MaxImageSize = 20480; // 20K
        private int _sequenceNumber = 0;
        private BusinessString _caption = null;
        private BusinessString _command = null;
        private BusinessString _description = null;
        private ButtonType _buttonType;
        /// <summary>
        /// Raw image bytes; null until assigned, and the constructor resets it to null along with a
        /// zero ImageSize.
        /// </summary>
        private byte[] _image = null;
        private int _imageSize = 0;

        public int SequenceNumber
        {
            get{ return _sequenceNumber;}
            set{ _sequenceNumber = value;}
        }
        public BusinessString Caption
        {
            get{ return _caption;}
            set{ _caption = value;}
        }
        public BusinessString Command
        {
            get{ return _command;}
            set{ _command = value;}
        }
        public BusinessString Description
        {
            get{ return _description;}
            set{ _description = value;}
        }
        public ButtonType ButtonType
        {
            get{ return _buttonType;}
            set{ _buttonType = value;}
        }
        public byte[] Image
        {
            get{ return _image;}
            set{ _image = value;}
        }
        public int ImageSize
        {
            get{ return _imageSize;}
            set{ _imageSize = value;}
        }
        
        public POSButton()
        {
            Image = null;
            ImageSize = 0;
        }

        /// <summary>
        /// Builds a URL button: the caption is an empty BusinessString, the command holds cmdURL
        /// and the image buffer is sized to the whole file. A missing file raises an exception when
        /// its length is read, and that exception reaches the caller.
        /// </summary>
        public static POSButton CreatePOSButton(
            int seqNum, 
            string cmdURL, 
            string description, 
            string imageFilePath)
        {
            POSButton button = new POSButton();
            button.Caption = new BusinessString("");
            button.Command = new BusinessString(cmdURL);
            button.Description = new BusinessString(description);
            button.ButtonType = ButtonType.Url;
            button.SequenceNumber = seqNum;

            FileInfo fileInfo = new FileInfo(imageFilePath);
            // The buffer is sized from the file length, e.g. a 3000-byte file gives a 3000-byte
            // array, and ImageSize is then set to 3000.
            byte[] image = new byte[fileInfo.Length];

            // Load the image.
            using (FileStream fs = File.OpenRead(imageFilePath))
            {
                fs.Read(image, 0, image.Length);
            }
            button.Image = image;                                          
            button.ImageSize = image.Length;

            return button;
        }
    }
}
