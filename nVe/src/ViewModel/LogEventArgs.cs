using System;
using System.Windows;

namespace nVe.ViewModel {
    /// <summary>
    /// One piece of AutoTest log text and how it is shown in the log documents.
    /// </summary>
    public class LogEventArgs : EventArgs {
        public LogEventArgs(string message) {
            Message = message;
        }

        public LogEventArgs(LogEventArgs e) {
            Message = e.Message;
            Bold = e.Bold;
            Italics = e.Italics;
            Underline = e.Underline;
            Alignment = e.Alignment;
            FontMultiplier = e.FontMultiplier;
            Color = e.Color;
        }

        public string Message { get; set; }
        public bool Bold { get; set; }
        public bool Italics { get; set; }
        public bool Underline { get; set; }
        public TextAlignment Alignment { get; set; } = TextAlignment.Left;
        public double FontMultiplier { get; set; } = 1.0;
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
    }
}
