/*
 * Holds a total and a written count as unsigned values; each setter stores the value and raises a
 * change notification only when it differs from the stored one, so setting the same value twice
 * raises no second event.
 */
namespace Reflector {
    using ZaltefenWPFObjects;

    public class ProgressModel : ZaltefenBaseClass {
        ulong _total;
        ulong _written;

        public ulong Total {
            get { return _total; }
            set {
                if (this._total != value) {
                    this._total = value;
                    this.NotifyPropertyChanged(nameof(Total));
                }
            }
        }

        public ulong Written {
            get { return _written; }
            set {
                if (this._written != value) {
                    this._written = value;
                    this.NotifyPropertyChanged(nameof(Written));
                }
            }
        }

    }
}
