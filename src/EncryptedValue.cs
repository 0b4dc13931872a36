/*
 * Holds an int XORed with a random per-instance mask, so the plain value never sits in the
 * struct's own fields. A copy of each value set is also written into a shared static list.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = System.Random;

public struct EncryptedValue {

    public EncryptedValue( int value = 0 ) {
        // Every field must be assigned before a struct can call its own v setter; mask 0 then
        // makes the setter call Initialize.
        mask = 0;
        value_encrypted = 0;
        index = -1;
        v = value;
    }

    //==============================================================================

    static List<int> fake_values = new List<int>();

    //==============================================================================

    static Random random = new Random();

    int mask;
    int index;

    int value_encrypted;

    //==============================================================================

    public int v {
        get {
            return value_encrypted ^ mask;
        }
        set {
            if ( mask == 0 ) {
                Initialize();
            }
            fake_values[index] = value;
            value_encrypted = value ^ mask;
        }
    }

    //==============================================================================

    void Initialize() {
        // The mask is at least 1, so a mask of zero always means the value is not yet initialised.
        mask = random.Next( 1, int.MaxValue );

        // Past 1024 entries, slots from 512 onward are reused at random instead of growing the
        // list.
        if ( fake_values.Count >= 1024 ) {
            index = random.Next( fake_values.Count - 512 ) + 512;
        } else {
            index = fake_values.Count;
            fake_values.Add( 0 );
        }

        value_encrypted = 0;
    }

    //==============================================================================
    //  CASTING
    
    public static explicit operator int (EncryptedValue x) {
        return x.v;
    }
    
    public static implicit operator EncryptedValue (int i) {
        return new EncryptedValue(i);
    }
    
    //==============================================================================
}
