/*
 * Holds one log entry's image number, time, category, context and message as plain settable
 * properties with no checks; the two constructors differ only in whether the values are supplied.
 */
using System;

namespace GARLAVEX.LogViewer
{
    class LogItem
    {
        int _image;
        DateTime _time;
        string _category;
        string _context;
        string _message;

        public int Image
        {
            get { return _image; }
            set { _image = value; }
        }

        public DateTime Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public string Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public LogItem()
        {
            // Defaults are Image -1, empty strings rather than null, and Time as
            // DateTime.MinValue.
            _image = -1;
            _category = "";
            _time = new DateTime();
            _context = "";
            _message = "";
        }

        /// <summary>
        /// Runs the default constructor first, then overwrites every field, so any null passed in
        /// is stored as null.
        /// </summary>
        public LogItem(int image, DateTime time, string category, string context, string message)
        : this()
        {
            _image = image;
            _time = time;
            _category = category;
            _context = context;
            _message = message;
        }
    }
}
