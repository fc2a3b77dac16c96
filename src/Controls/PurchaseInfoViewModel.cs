/*
 * Holds a card number and expiry for data binding, raising PropertyChanged from each setter. Month
 * and year share one DateTime fixed to day 1, so each setter rebuilds it and keeps the other part.
 */
using System;
using System.ComponentModel;
namespace TriviaRetriever.Controls
{
    public class PurchaseInfoViewModel:INotifyPropertyChanged
    {
        private string _CCNum;
        private DateTime _CCExp;
        public string CCNum
        {
            get => _CCNum;
            set { _CCNum = value; OnPropertyChanged(nameof(CCNum)); }
        }
        public string CCYear
        {
            get => _CCExp.Year.ToString();
            set
            {
                // Day 1 exists in every month; int.Parse throws on non-digits, and years outside
                // 1–9999 throw.
                _CCExp = new DateTime(int.Parse(value), _CCExp.Month, 1);
                OnPropertyChanged(nameof(CCYear));
            }
        }
        public string CCMonth
        {
            get => _CCExp.Month.ToString();
            set
            {
                // Months outside 1–12 make the constructor throw, such as "13".
                _CCExp = new DateTime(_CCExp.Year, int.Parse(value), 1);
                OnPropertyChanged(nameof(CCMonth));
            }
        }

        private void OnPropertyChanged(string p)
        {
            // With no subscribers the event is null, so nothing is raised.
            if(PropertyChanged!=null)
                PropertyChanged(this, new PropertyChangedEventArgs(p));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
