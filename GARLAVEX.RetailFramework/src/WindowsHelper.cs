/*
 * Exposes user32 window functions through P/Invoke and adds a depth-first search for a descendant
 * window by class name. The search walks a parent's children with FindWindowEx and reads each
 * child's class with GetClassName. It returns the first exact match, checking each child and then
 * all of that child's descendants before moving on to the next sibling.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
namespace GARLAVEX.RetailFramework
{
    public class WindowsHelper
    {
        /// <summary>
        /// CharSet.Auto lets the marshaller pick the ANSI or Unicode entry point to match the
        /// platform.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(
            [MarshalAs(UnmanagedType.LPTStr)] string className,
            [MarshalAs(UnmanagedType.LPTStr)] string windowName);  

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindowEx(
            IntPtr hwndParent,
            IntPtr hwndChild,
            [MarshalAs(UnmanagedType.LPTStr)] string className,
            [MarshalAs(UnmanagedType.LPTStr)] string windowName);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hwnd);

        /// <summary>
        /// The caller supplies a StringBuilder with capacity of at least maxLength; the native call
        /// writes the class name into it and returns the number of characters copied, or zero on
        /// failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClassName(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder className,
            int maxLength);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetFocus();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder windowText,
            int maxLength);


        /// <summary>
        /// Returns IntPtr.Zero when no descendant at any depth matches; the string comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        public static IntPtr FindChildWindow(IntPtr hwndParent, string className)
        {
            IntPtr hwndChild = IntPtr.Zero;

            do
            {
                // Passing the previous child continues enumeration after it, and null names match
                // any child.
                hwndChild = FindWindowEx(hwndParent, hwndChild, null, null);
                if (hwndChild == IntPtr.Zero)
                    break;  // search complete

                // Check to see if this child window has the right className
                StringBuilder cls = new StringBuilder(256);
                WindowsHelper.GetClassName(hwndChild, cls, 256);

                if (cls.ToString() == className)
                    return hwndChild;

                IntPtr hwnd = FindChildWindow(hwndChild, className);

                if (hwnd != IntPtr.Zero)
                    return hwnd;  // found in a child window of a child window, etc

            } while (hwndChild != IntPtr.Zero);

            return IntPtr.Zero;

        }

    }
}
