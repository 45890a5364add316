/*
 * The operator values are the character codes of their symbols, and each filter pairs a property
 * with a comparison value.
 */
namespace daw.Collections {
    public enum FilterOperator { 
        EqualTo = '=', 
        LessThan = '<', 
        GreaterThan = '>',
        None = ' ',
    }

    public struct SingleFilterInfo {
        internal  string PropName; 
        internal  System.ComponentModel.PropertyDescriptor PropDesc;
        internal  object CompareValue;
        internal  FilterOperator OperatorValue;
    } // struct SingleFilterInfo

}
