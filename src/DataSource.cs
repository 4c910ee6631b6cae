/*
 * Holds an integer identifier and a linked Tester through plain get/set properties, with no
 * validation.
 */
namespace WindowsFormsApplication13
{
    public class DataSource
    {
        private int _id;
        private Tester _tester;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Tester Tester
        {
            get { return _tester; }
            set { _tester = value; }
        }
    }
}
