/*
 * Holds one row comparing two symbols: for each symbol, the best ask and bid price and quantity, a
 * ratio and an event time, plus spread, fee and state fields. Only the backed setters (id,
 * symbols, spreads, fee, Enable) raise PropertyChanged, and each skips unchanged values. Prices,
 * quantities, ratios, times and the flags TimeSynchronised and GoodRow change silently.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models;
public class CryptoCoinSpread : INotifyPropertyChanged
{
    private int _numId;
    public int NumId
    {
        get => _numId;
        set
        {
            // Returns before notifying when the value is unchanged, so a feed that rewrites the
            // same id raises nothing.
            if (_numId == value) return;
            _numId = value;
            // The event carries the name returned by StringTable, so a listener filtering by
            // property name sees that result rather than a literal.
            OnPropertyChanged(StringTable.GetString211());
        }
    }
    private string _symbol1;

    public string Symbol1
    {
        get => _symbol1;
        set
        {
            if (_symbol1 == value) return;
            _symbol1 = value;
            OnPropertyChanged(StringTable.GetString212());
        }
    }

    /// <summary>
    /// These auto-properties raise no event, so writing them alone does not refresh a bound view.
    /// </summary>
    public decimal AskPriceSymbol1 { get; set; }
    public decimal AskQtySymbol1 { get; set; }
    public decimal BidPriceSymbol1 { get; set; }
    public decimal BidQtySymbol1 { get; set; }
    /// <summary>
    /// Defaults to 1 rather than 0, so a row created without setting it carries a nonzero ratio.
    /// </summary>
    public decimal RatioSymbol1 { get; set; } = 1M;
    public long EventTimeSymbol1 { get; set; }
    private string _symbol2;

    public string Symbol2
    {
        get => _symbol2;
        set
        {
            if (_symbol2 == value) return;
            _symbol2 = value;
            OnPropertyChanged(StringTable.GetString213());
        }
    }

    public decimal AskPriceSymbol2 { get; set; }
    public decimal AskQtySymbol2 { get; set; }
    public decimal BidPriceSymbol2 { get; set; }
    public decimal BidQtySymbol2 { get; set; }
    public decimal RatioSymbol2 { get; set; } = 1M;
    public long EventTimeSymbol2 { get; set; }
    private decimal _askPriceSpread;
    public decimal AskPriceSpread
    {
        get => _askPriceSpread;
        set
        {
            // Decimal equality is by value, so going from 1.0 to 1.00 counts as unchanged and
            // raises nothing.
            if (_askPriceSpread == value) return;
            _askPriceSpread = value;
            OnPropertyChanged(StringTable.GetString214());
        }
    }
    private decimal _bidPriceSpread;
    public decimal BidPriceSpread
    {
        get => _bidPriceSpread;
        set
        {
            if (_bidPriceSpread == value) return;
            _bidPriceSpread = value;
            OnPropertyChanged(StringTable.GetString215());
        }
    }
    private decimal _askQtySpread;
    public decimal AskQtySpread
    {
        get => _askQtySpread;
        set
        {
            if (_askQtySpread == value) return;
            _askQtySpread = value;
            OnPropertyChanged(StringTable.GetString216());
        }
    }
    private decimal _bidQtySpread;
    public decimal BidQtySpread
    {
        get => _bidQtySpread;
        set
        {
            if (_bidQtySpread == value) return;
            _bidQtySpread = value;
            OnPropertyChanged(StringTable.GetString217());
        }
    }
    private decimal _fee;
    public decimal Fee
    {
        get => _fee;
        set
        {
            if (_fee == value) return;
            _fee = value;
            OnPropertyChanged(StringTable.GetString178());
        }
    }
    public bool TimeSynchronised { get; set; }
    public long LastTimeConnect { get; set; }
    public bool GoodRow { get; set; }
    private bool _enable;
    public bool Enable
    {
        get => _enable;
        set
        {
            if (_enable == value) return;
            _enable = value;
            OnPropertyChanged(StringTable.GetString155());
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// The null-conditional call skips raising when no handler is subscribed. An empty name, the
    /// default, signals by convention that all properties changed.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
