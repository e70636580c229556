/*
 * Holds one level of a two-symbol trading plan: its level number and group, a base price and
 * direction, per-symbol quantities and sides, and take-profit, entry-price and stop-loss values
 * kept in both absolute and relative form. It also carries the boolean flags Start, Busy,
 * WithoutPosition and one per position slot. Backed setters raise PropertyChanged only when the
 * value actually differs, so a bound row updates on real edits. The auto-properties and
 * WithoutPosition change without any event. Nothing here computes one field from another, so every
 * derived value is written by callers.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models;
public class TradingPlan : INotifyPropertyChanged
{
    /// <summary>
    /// Each backed setter compares, stores, then notifies with a StringTable name; without the
    /// compare, every identical write would fire an event.
    /// </summary>
    private int _numLvl;
    public int NumLvl
    {
        get => _numLvl;
        set
        {
            if (_numLvl == value) return;
            _numLvl = value;
            OnPropertyChanged(StringTable.GetString218());
        }
    }
    /// <summary>
    /// Group is a plain int with no range check, so 0, negatives and values shared by several plans
    /// are all accepted.
    /// </summary>
    private int _group;
    public int Group
    {
        get => _group;
        set
        {
            if (_group == value) return;
            _group = value;
            OnPropertyChanged(StringTable.GetString189());
        }
    }
    private decimal _basePrice;
    public decimal BasePrice
    {
        get => _basePrice;
        set
        {
            if (_basePrice == value) return;
            _basePrice = value;
            OnPropertyChanged(StringTable.GetString219());
        }
    }
    /// <summary>
    /// String == is ordinal and case-sensitive, so changing only letter case, say from abc to Abc,
    /// still notifies.
    /// </summary>
    private string _direction;

    public string Direction
    {
        get => _direction;
        set
        {
            if (_direction == value) return;
            _direction = value;
            OnPropertyChanged(StringTable.GetString174());
        }
    }

    /// <summary>
    /// Symbols, quantities and sides are plain auto-properties, so edits to them raise no
    /// PropertyChanged.
    /// </summary>
    public string Symbol1 { get; set; }

    public string Symbol2 { get; set; }
    public decimal Qty1 { get; set; }
    public decimal Qty2 { get; set; }
    public string Side1 { get; set; }
    public string Side2 { get; set; }
    /// <summary>
    /// Each absolute value has a relative twin stored separately. No setter derives one from the
    /// other, so code that changes one must set the other itself.
    /// </summary>
    private decimal _absTakeProfit;
    public decimal AbsTakeProfit
    {
        get => _absTakeProfit;
        set
        {
            if (_absTakeProfit == value) return;
            _absTakeProfit = value;
            OnPropertyChanged(StringTable.GetString220());
        }
    }
    private decimal _relativeTakeProfit;
    public decimal RelativeTakeProfit
    {
        get => _relativeTakeProfit;
        set
        {
            if (_relativeTakeProfit == value) return;
            _relativeTakeProfit = value;
            OnPropertyChanged(StringTable.GetString221());
        }
    }
    /// <summary>
    /// Prices and stop-losses form a ladder with slots 0 to 3 and a Next slot; the Position_ flags
    /// below use the same numbering.
    /// </summary>
    private decimal _absPrice0;
    public decimal AbsPrice0
    {
        get => _absPrice0;
        set
        {
            if (_absPrice0 == value) return;
            _absPrice0 = value;
            OnPropertyChanged(StringTable.GetString222());
        }
    }
    private decimal _relativePrice0;
    public decimal RelativePrice0
    {
        get => _relativePrice0;
        set
        {
            if (_relativePrice0 == value) return;
            _relativePrice0 = value;
            OnPropertyChanged(StringTable.GetString223());
        }
    }
    private decimal _absPrice1;
    public decimal AbsPrice1
    {
        get => _absPrice1;
        set
        {
            if (_absPrice1 == value) return;
            _absPrice1 = value;
            OnPropertyChanged(StringTable.GetString224());
        }
    }
    private decimal _relativePrice1;
    public decimal RelativePrice1
    {
        get => _relativePrice1;
        set
        {
            if (_relativePrice1 == value) return;
            _relativePrice1 = value;
            OnPropertyChanged(StringTable.GetString225());
        }
    }
    private decimal _absPrice2;
    public decimal AbsPrice2
    {
        get => _absPrice2;
        set
        {
            if (_absPrice2 == value) return;
            _absPrice2 = value;
            OnPropertyChanged(StringTable.GetString226());
        }
    }
    private decimal _relativePrice2;
    public decimal RelativePrice2
    {
        get => _relativePrice2;
        set
        {
            if (_relativePrice2 == value) return;
            _relativePrice2 = value;
            OnPropertyChanged(StringTable.GetString227());
        }
    }
    private decimal _absPrice3;
    public decimal AbsPrice3
    {
        get => _absPrice3;
        set
        {
            if (_absPrice3 == value) return;
            _absPrice3 = value;
            OnPropertyChanged(StringTable.GetString228());
        }
    }
    private decimal _relativePrice3;
    public decimal RelativePrice3
    {
        get => _relativePrice3;
        set
        {
            if (_relativePrice3 == value) return;
            _relativePrice3 = value;
            OnPropertyChanged(StringTable.GetString229());
        }
    }
    /// <summary>
    /// Unlike slots 0 to 3, the Next slot keeps only an absolute price, with no relative
    /// counterpart.
    /// </summary>
    private decimal _absPriceNext;
    public decimal AbsPriceNext
    {
        get => _absPriceNext;
        set
        {
            if (_absPriceNext == value) return;
            _absPriceNext = value;
            OnPropertyChanged(StringTable.GetString230());
        }
    }
    private decimal _absStopLoss0;
    public decimal AbsStopLoss0
    {
        get => _absStopLoss0;
        set
        {
            if (_absStopLoss0 == value) return;
            _absStopLoss0 = value;
            OnPropertyChanged(StringTable.GetString231());
        }
    }
    private decimal _relativeStopLoss0;
    public decimal RelativeStopLoss0
    {
        get => _relativeStopLoss0;
        set
        {
            if (_relativeStopLoss0 == value) return;
            _relativeStopLoss0 = value;
            OnPropertyChanged(StringTable.GetString232());
        }
    }
    private decimal _absStopLoss1;
    public decimal AbsStopLoss1
    {
        get => _absStopLoss1;
        set
        {
            if (_absStopLoss1 == value) return;
            _absStopLoss1 = value;
            OnPropertyChanged(StringTable.GetString233());
        }
    }
    private decimal _relativeStopLoss1;
    public decimal RelativeStopLoss1
    {
        get => _relativeStopLoss1;
        set
        {
            if (_relativeStopLoss1 == value) return;
            _relativeStopLoss1 = value;
            OnPropertyChanged(StringTable.GetString234());
        }
    }
    private decimal _absStopLoss2;
    public decimal AbsStopLoss2
    {
        get => _absStopLoss2;
        set
        {
            if (_absStopLoss2 == value) return;
            _absStopLoss2 = value;
            OnPropertyChanged(StringTable.GetString235());
        }
    }
    private decimal _relativeStopLoss2;
    public decimal RelativeStopLoss2
    {
        get => _relativeStopLoss2;
        set
        {
            if (_relativeStopLoss2 == value) return;
            _relativeStopLoss2 = value;
            OnPropertyChanged(StringTable.GetString236());
        }
    }
    private decimal _absStopLoss3;
    public decimal AbsStopLoss3
    {
        get => _absStopLoss3;
        set
        {
            if (_absStopLoss3 == value) return;
            _absStopLoss3 = value;
            OnPropertyChanged(StringTable.GetString237());
        }
    }
    private decimal _relativeStopLoss3;
    public decimal RelativeStopLoss3
    {
        get => _relativeStopLoss3;
        set
        {
            if (_relativeStopLoss3 == value) return;
            _relativeStopLoss3 = value;
            OnPropertyChanged(StringTable.GetString238());
        }
    }
    /// <summary>
    /// Likewise, the Next stop-loss is absolute only.
    /// </summary>
    private decimal _absStopLossNext;
    public decimal AbsStopLossNext
    {
        get => _absStopLossNext;
        set
        {
            if (_absStopLossNext == value) return;
            _absStopLossNext = value;
            OnPropertyChanged(StringTable.GetString239());
        }
    }
    private bool _start;
    public bool Start
    {
        get => _start;
        set
        {
            if (_start == value) return;
            _start = value;
            OnPropertyChanged(StringTable.GetString240());
        }
    }
    /// <summary>
    /// Status is free text compared with ordinal ==, so setting the same text again raises nothing.
    /// </summary>
    private string _status;
    public string Status
    {
        get => _status;
        set
        {
            if (_status == value) return;
            _status = value;
            OnPropertyChanged(StringTable.GetString241());
        }
    }
    /// <summary>
    /// A step of 0 is stored and notified like any other value; no range is enforced here.
    /// </summary>
    private decimal _step;
    public decimal Step
    {
        get => _step;
        set
        {
            if (_step == value) return;
            _step = value;
            OnPropertyChanged(StringTable.GetString32());
        }
    }
    /// <summary>
    /// Starts true, so a new plan reports being without a position until code sets it false.
    /// </summary>
    private bool _withoutPosition = true;

    /// <summary>
    /// The setter writes the field with no equality check and no OnPropertyChanged, so a bound view
    /// does not learn of changes to this flag.
    /// </summary>
    public bool WithoutPosition
    {
        get => _withoutPosition;
        set => _withoutPosition = value;
    }
    /// <summary>
    /// These flags start false while WithoutPosition starts true, and no code here keeps the two in
    /// step.
    /// </summary>
    public bool Position_0 { get; set; }
    public bool Position_1 { get; set; }
    public bool Position_2 { get; set; }
    public bool Position_3 { get; set; }
    public bool PositionNext { get; set; }
    /// <summary>
    /// Busy is a plain flag that raises no notification when it changes.
    /// </summary>
    public bool Busy { get; set; }
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Handlers run synchronously on the setter's thread and finish before the setter returns.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
