/*
 * Hands out integers like drawing balls from a bag: each option goes in _size times, the bag is
 * shuffled, and every pick removes the front entry until the bag is empty and is refilled. After a
 * refill, if the front entry equals the last value picked, it is swapped with the second entry.
 */
using System.Linq;
using System.Collections.Generic;

public class BallBagRandom
{
    private List<int> _bag;
    private int[] _options;
    private int _size;
    private int? _last_picked_value;

    public BallBagRandom(int p_min_inclusive, int p_max_inclusive, int p_size = 1)
    {
        _bag = new List<int>();
        // The bag holds max - min + 1 consecutive values, so 3..5 gives [3, 4, 5].
        _options = new int[p_max_inclusive - p_min_inclusive + 1];

        for (int i = p_min_inclusive; i <= p_max_inclusive; ++i)
        {
            _options[i - p_min_inclusive] = i;
        }

        _size = p_size;

        InitBag();
    }

    public BallBagRandom(int[] p_options, int p_size)
    {
        _bag = new List<int>();
        // The caller's array is kept by reference, so later changes to it show up in the next
        // refill.
        _options = p_options;
        _size = p_size;

        InitBag();
    }

    public void InitBag()
    {
        _bag.Clear();
        for (int size_i = 0; size_i < _size; ++size_i)
        {
            for (int option_i = 0; option_i < _options.Length; ++option_i)
            {
                _bag.Add(_options[option_i]);
            }
        }
        
        _bag.Shuffle();

        // This is null only before the first pick, so the first fill skips the check.
        if (_last_picked_value != null)
        {
            if (_last_picked_value == _bag[0] && _bag.Count > 1)
            {
                int temp = _bag[0];
                _bag[0] = _bag[1];
                _bag[1] = temp;
            }
        }
    }

    public int PickValue()
    {
        // A bag that has been emptied by picks is refilled here, on the next pick.
        if (_bag.Count == 0)
        {
            InitBag();
        }

        _last_picked_value = _bag[0];
        _bag.RemoveAt(0);

        return _last_picked_value.Value;
    }
}
