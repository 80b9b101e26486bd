/*
 * One method that takes a text label and an integer level to report feedback.
 */
using System.Windows;


namespace PelteMex.Interfaces
{
    public interface ICrawlerFeedback
    {
        void SetCrawlerFeedback(string label, int level);
    }
}
