/*
 * Adds a media category to FileMedia records of type UEB. ND also copies the category when the
 * source yields ICategorizedMedia data.
 */
namespace A {
    internal abstract class Media<I> : FileMedia<I> where I : UEB, new() {
        public Media() {
        }

        public Media(I record) : base(record) {
        }

        public Media(string path) : base(path) {
        }

        /// <summary>
        /// Also copies the category when source provides ICategorizedMedia media data.
        /// </summary>
        public override void ND(object source) {
            base.ND(source);
            ICategorizedMedia media = UKB.I(source);
            if (media != null) {
                ((UEB)this.BT).Category = media.RM;
            }
        }

        /// <summary>
        /// Has no setter. The category is written by ND here and by subclass constructors such as
        /// PlayableMedia's.
        /// </summary>
        public ZALRELIN.Device.MediaCategoryType RM {
            get {
                return ((UEB)this.BT).Category;
            }
        }
    }
}
